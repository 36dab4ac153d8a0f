/*
 * Reads the DICOM ultrasound region sequence from a DCXOBJ into rows of a typed US_REGIONS table,
 * then rebuilds those rows as region objects that turn pixel positions into physical values.
 * ReadRegionsToTable walks the object's top-level elements and hands each region sequence to
 * LoadFromRegionIterator, which adds one row per sequence item stamped with the given FileID.
 * GetRegions later selects the rows for one FileID and passes each to USRegionFactory, which picks
 * a 2D, Doppler or M-mode subclass from the row's spatial format. The table is the only state the
 * two phases share, so rows must be loaded before GetRegions can return anything for that file.
 */
using System;
using System.Collections.Generic;

namespace USRegions
{
    using minoVel;
    using System.Drawing;
    using System.Data;
    using DICOMIZERInterfaces;
    using DICOMViewerDAL.DICOMViewerDS;


    /// <summary>
    /// Unit codes for a region's X and Y axes; the USRegion constructor casts the stored numeric
    /// column straight to this enum, so the numeric values must stay as they are.
    /// </summary>
    public enum PhysicalUnitDirections
    {
        None = 0,
        Percent = 1,
        dB = 2,
        cm = 3,
        seconds = 4,
        hertz_seconds_1_ = 5,
        dB_seconds = 6,
        cm_sec = 7,
        cm2 = 8,
        cm2_sec = 9,
        cm3 = 10,
        cm3_sec = 11,
        degrees = 12
    }
   
   
    /// <summary>
    /// Spatial format codes cast from the row; the factory builds a region only for TwoD, MMode and
    /// Spectral.
    /// </summary>
    public enum RegionSpatialFormatEnum
    {
        None = 0,
        TwoD = 1,
        MMode = 2,
        Spectral = 3,
        WaveForm = 4,
        Graphics = 5
    }

    /// <summary>
    /// Data type codes cast directly from the row's integer column, so values must match the stored
    /// codes.
    /// </summary>
    public enum RegionDataTypeEnum
    {
        None = 0,
        Tissue = 1,
        ColorFlow = 2,
        PWSpectralDoppler = 3,
        CWSpectralDoppler = 4,
        DopplerMeanTrace = 5,
        DopplerModeTrace = 6,
        DopplerMaxTrace = 7,
        VolumeTrace = 8,
        dVolume_dtTrace = 9,
        ECGTrace = 10,
        PulseTrace = 11,
        PhonocardiogramTrace = 12,
        Graybar = 13,
        Colorbar = 14,
        IntegratedBackscatter = 15,
        AreaTrace = 16,
        dArea_dt = 17,
        OtherPhysiologicalInput = 18
    }
    /// <summary>
    /// Immutable snapshot of one region row, plus the calibration hook that subclasses override per
    /// spatial format.
    /// </summary>
    public class USRegion : IUSRegion
    {
        /// <summary>
        /// Region bounds in image pixels; the X and Y of this rectangle are the origin that every
        /// CalculateCalibratedPoint subtracts first.
        /// </summary>
        protected RectangleF RegionLocation;
        protected PhysicalUnitDirections PhysicalUnitsDirectionX;
        protected PhysicalUnitDirections PhysicalUnitsDirectionY;
        /// <summary>
        /// Physical size of one pixel along X and Y, in the units given by the two direction
        /// fields.
        /// </summary>
        protected PointF PhysicalDelta;
        /// <summary>
        /// Reference pixel, used by the Doppler subclass as the zero point of its axes.
        /// </summary>
        protected PointF ReferencePixel;
        protected PointF ReferencePixelPhysicalValue;
        protected RegionSpatialFormatEnum RegionSpatialFormat;
        protected RegionDataTypeEnum RegionDataType;


        protected double TransducerFrequency;
        protected double PulseRepetitionFrequency;
        protected double DopplerCorrectionAngle;
        protected double SteeringAngle;
        protected PointF DopplerSampleVolumePosition;
        protected RectangleF TMLinePosition;
        protected int RegionFlags;


        public RegionSpatialFormatEnum RegionSpatialFormatValue
        {
            get { return this.RegionSpatialFormat; }
        }

        public RegionDataTypeEnum RegionDataTypeValue
        {
            get { return this.RegionDataType; }
        }

        public RectangleF RegionLocationValue
        {
            get { return this.RegionLocation; }
        }

        public PointF RegionReferencePixel
        {
            get { return this.ReferencePixel; }
        }
        public PhysicalUnitDirections RegionPhysicalUnitsDirectionX
        {
            get { return this.PhysicalUnitsDirectionX; }
        }
        public PointF RegionPhysicalDelta
        {
            get { return this.PhysicalDelta; }
        }

        public bool IsTwoD
        {
            get { return this.RegionSpatialFormatValue == RegionSpatialFormatEnum.TwoD; }
        }



        /// <summary>
        /// Copies every column of the row into fields, converting doubles to float and bounding
        /// boxes to rectangles; the row must hold values for every column read here.
        /// </summary>
        public USRegion(US_REGIONSRow reg)
        {
            // Width and height are max minus min, e.g. MinX0 10 and MaxX1 410 give X 10 and width
            // 400.
            this.RegionLocation = new RectangleF((float)reg.RegionLocationMinX0, 
                (float)reg.RegionLocationMinY0, 
                (float)reg.RegionLocationMaxX1-(float)reg.RegionLocationMinX0,
                (float)reg.RegionLocationMaxY1 - (float)reg.RegionLocationMinY0);
            // Casts the numeric unit columns straight to the enum; a code outside the enum still
            // casts and simply matches no named case later.
            this.PhysicalUnitsDirectionX = (PhysicalUnitDirections)reg.PhysicalUnitsXDirection;
            this.PhysicalUnitsDirectionY = (PhysicalUnitDirections)reg.PhysicalUnitsYDirection; 
            this.PhysicalDelta = new PointF((float)reg.PhysicalDeltaX, (float)reg.PhysicalDeltaY);
            this.ReferencePixel = new PointF((float)reg.ReferencePixelX0, (float)reg.ReferencePixelY0);
            this.ReferencePixelPhysicalValue = new PointF((float)reg.ReferencePixelPhysicalValueX, (float)reg.ReferencePixelPhysicalValueY);
            this.RegionSpatialFormat = (RegionSpatialFormatEnum)reg.RegionSpatialFormat;
            this.RegionDataType = (RegionDataTypeEnum)reg.RegionDataType;
            this.TransducerFrequency = reg.TransducerFrequency;
            this.PulseRepetitionFrequency = reg.PulseRepetitionFrequency;
            this.DopplerCorrectionAngle = reg.DopplerCorrectionAngle; 
            this.SteeringAngle = reg.SteeringAngle;
            this.DopplerSampleVolumePosition = new PointF((float) reg.DopplerSampleVolumeXPosition, (float)reg.DopplerSampleVolumeYPosition);
            // The time-motion line is stored the same way as the region, as a start point plus the
            // X and Y extents from the start to the end coordinates.
            this.TMLinePosition = new RectangleF((float)reg.TMLinePositionX0, (float)reg.TMLinePositionY0, 
                (float)reg.TMLinePositionX1 - (float)reg.TMLinePositionX0,
                (float)reg.TMLinePositionY1 - (float)reg.TMLinePositionY0); ;
            this.RegionFlags = reg.RegionFlags;

        }
        #region IUSRegion Members

        /// <summary>
        /// The base version returns the point (0,0); the three subclasses override it with their
        /// own scaling.
        /// </summary>
        public virtual PointF CalculateCalibratedPoint(double X, double Y)
        {
            return new PointF();

        }

        #endregion
    }
    /// <summary>
    /// Region whose two axes are both scaled from the region's top-left corner.
    /// </summary>
    public class TwoDUSRegion: USRegion, IUSRegion 
    {
        public TwoDUSRegion(US_REGIONSRow reg)
            : base(reg)
        {
        }

        /// <summary>
        /// Offsets the point from the region corner, multiplies by the per-pixel delta, and scales
        /// cm axes by 10 so those results come out in millimetres; other units keep a factor of 1.
        /// </summary>
        public override PointF CalculateCalibratedPoint(double X, double Y)
        {

            double dX = X - this.RegionLocation.X;
            double dY = Y - this.RegionLocation.Y;
            float fY = 1;
            if (PhysicalUnitsDirectionY == PhysicalUnitDirections.cm)
                fY = 10;
            float fX = 1;
            if (PhysicalUnitsDirectionX == PhysicalUnitDirections.cm)
                fX = 10;

            // Example: region at (100,50), point (160,90), deltas 0.02 and 0.03 cm give 60*0.02*10
            // = 12 and 40*0.03*10 = 12.
            return new PointF((float)dX*PhysicalDelta.X*fX, (float)dY*PhysicalDelta.Y*fY);
        }
    }
    /// <summary>
    /// Spectral region whose axes are measured from the reference pixel rather than from the
    /// corner.
    /// </summary>
    public class DopplerUSRegion : USRegion, IUSRegion
    {
        public DopplerUSRegion(US_REGIONSRow reg)
            : base(reg)
        {
        }

        /// <summary>
        /// Converts the point to a region-relative offset, then takes it away from the reference
        /// pixel, so values are signed distances from that pixel and grow toward smaller pixel
        /// coordinates.
        /// </summary>
        public override PointF CalculateCalibratedPoint(double X, double Y)
        {
            double dX = X - RegionLocation.X;
            double dY = Y - this.RegionLocation.Y;
            dX = ReferencePixel.X-dX;
            dY = ReferencePixel.Y-dY;

            // A cm_sec Y axis is divided by 100 and a seconds X axis multiplied by 1000, giving
            // m/s and milliseconds; any other unit leaves that axis unscaled.
            float fY = 1;
            if (PhysicalUnitsDirectionY == PhysicalUnitDirections.cm_sec)
                fY = 100;
            float fX = 1;
            if (PhysicalUnitsDirectionX == PhysicalUnitDirections.seconds)
                fX = 1000;

            // Example: region X 100, point X 150, reference X 20, delta 0.01 s gives
            // (20-50)*0.01*1000 = -300; region Y 300, point Y 320, reference Y 60, delta 0.5 cm/s
            // gives 40*0.5/100 = 0.2.
            return new PointF((float)(dX * PhysicalDelta.X *fX), (float)(dY*PhysicalDelta.Y/fY));
        }
    }

    /// <summary>
    /// Region that scales offsets from its corner by the raw deltas, with no unit conversion.
    /// </summary>
    public class MModeUSRegion : USRegion, IUSRegion
    {
        public MModeUSRegion(US_REGIONSRow reg)
            : base(reg)
        {
        }

        public override PointF CalculateCalibratedPoint(double X, double Y)
        {

            double dX = X - this.RegionLocation.X;
            double dY = Y - this.RegionLocation.Y;

            // Example: region at (0,100), point (40,130), deltas (0.01,0.05) give (0.4, 1.5).
            return new PointF((float)dX * PhysicalDelta.X, (float)dY * PhysicalDelta.Y);
        }
        

    }
 

    /// <summary>
    /// Chooses the region subclass from the row's spatial format.
    /// </summary>
    public static class  USRegionFactory
    {

        public static IUSRegion CreateUSRegion(US_REGIONSRow reg)
        {
            IUSRegion region = null;
            switch ((RegionSpatialFormatEnum)reg.RegionSpatialFormat)
            {
                case RegionSpatialFormatEnum.TwoD:
                    region = new TwoDUSRegion(reg); break;
                case RegionSpatialFormatEnum.Spectral:
                    region = new DopplerUSRegion(reg); break;
                case RegionSpatialFormatEnum.MMode:
                    region = new MModeUSRegion(reg); break;
                // WaveForm, Graphics, None and any unknown code return null, and callers must skip
                // those rows.
                default: break;
            }
            return region;
        }


    }

    /// <summary>
    /// Implements both phases: filling the table from a DCXOBJ and turning the stored rows back
    /// into region objects.
    /// </summary>
    public class USRegions:IUSRegions
    {

        #region IUSRegions Members

        /// <summary>
        /// Returns regions for one FileID in the order Select yields the rows; rows whose format
        /// the factory rejects are left out, so the list can be shorter than the row count.
        /// </summary>
        public List<IUSRegion> GetRegions(DataTable tbl, int FileID)
        {
            US_REGIONSDataTable tblRegions = tbl as US_REGIONSDataTable;
            List<IUSRegion> li = new List<IUSRegion>();
            // Builds a filter such as "FileID=42"; the result is cast to the typed row array so
            // each row can go to the factory.
            US_REGIONSRow[] rows = tblRegions.Select("FileID=" + FileID.ToString()) as US_REGIONSRow[];
            // A failed array cast yields null, and both it and an empty match return the empty
            // list.
            if (rows == null)
                return li;
            if (rows.Length == 0)
                return li;
            IUSRegion region = null;
            foreach (US_REGIONSRow reg in rows)
            {
                region = USRegionFactory.CreateUSRegion(reg);
                if (region != null)
                    li.Add(region);
            }
            return li;
        }

        /// <summary>
        /// Scans the top-level elements of input, which must be a DCXOBJ, and appends a row to tbl
        /// for each item of every ultrasound region sequence found, all stamped with FileID.
        /// </summary>
        public void ReadRegionsToTable(DataTable tbl, object input, int FileID)
        {
            DCXOBJ dcx = input as DCXOBJ;
            US_REGIONSDataTable tblRegions = tbl as US_REGIONSDataTable;

            DCXELMIterator dcxIt = dcx.iterator();
            DCXELM el = null;
            while (!dcxIt.AtEnd())
            {
                
                // The try covers one element, so an element that throws is skipped and the scan
                // goes on with the next.
                try
                {
                    el = dcxIt.Get();
                    if (el.Tag == (int)DICOM_TAGS_ENUM.SequenceOfUltrasoundRegions)
                    { 
                        this.LoadFromRegionIterator(el, tblRegions, FileID);
                    }
                }
                catch (Exception) { }

                // Advancing outside the try keeps the loop moving even when reading the element
                // failed; without it a failing element would repeat forever.
                dcxIt.Next();

            }
            // The iterator is released only after the whole scan, once no more Get or Next calls
            // are made on it.
            if (dcxIt!=null)
                if (System.Runtime.InteropServices.Marshal.IsComObject(dcxIt)) System.Runtime.InteropServices.Marshal.ReleaseComObject(dcxIt);

        }

        /// <summary>
        /// Each item of the sequence becomes one new row; tags inside an item are matched one by
        /// one and copied into the row's columns.
        /// </summary>
        private void LoadFromRegionIterator(DCXELM elReg, US_REGIONSDataTable tblRegions, int FileID)
        {
            // The sequence value is expected to be an iterator over item objects; any other value
            // adds no rows.
            DCXOBJIterator it = elReg.Value as DCXOBJIterator;
            if (it == null)
                return;

            DCXOBJ regionObj = null;
            DCXELMIterator dcxIt;
            DCXELM el = null;
            DICOM_TAGS_ENUM tag;
            while (!it.AtEnd())
            {
                regionObj = it.Get();

                // A fresh row is created per item and FileID is set before the columns are filled,
                // so GetRegions can later find it by that ID.
                US_REGIONSRow reg = tblRegions.NewUS_REGIONSRow();
                reg.FileID = FileID;
                // If an item yields no element iterator, its row is never added, though the item
                // is still released.
                dcxIt = regionObj.iterator();
                if (dcxIt != null)
                {
                    while (!dcxIt.AtEnd())
                    {
                        // A value that fails conversion only loses that one column; the rest of
                        // the item is still read.
                        try
                        {
                            el = dcxIt.Get();
                            tag = (DICOM_TAGS_ENUM)el.Tag;

                            switch (tag)
                            {
                                case DICOM_TAGS_ENUM.RegionLocationMinX0:
                                    reg.RegionLocationMinX0 = Convert.ToDouble(el.Value);
                                    break;
                                case DICOM_TAGS_ENUM.RegionLocationMinY0:
                                    reg.RegionLocationMinY0 = Convert.ToDouble(el.Value);
                                    break;
                                case DICOM_TAGS_ENUM.RegionLocationMaxX1:
                                    reg.RegionLocationMaxX1 = Convert.ToDouble(el.Value);
                                    break;
                                case DICOM_TAGS_ENUM.RegionLocationMaxY1:
                                    reg.RegionLocationMaxY1 = Convert.ToDouble(el.Value);
                                    break;
                                case DICOM_TAGS_ENUM.PhysicalUnitsXDirection:
                                    reg.PhysicalUnitsXDirection = Convert.ToDouble(el.Value);
                                    break;
                                case DICOM_TAGS_ENUM.PhysicalUnitsYDirection:
                                    reg.PhysicalUnitsYDirection = Convert.ToDouble(el.Value);
                                    break;
                                case DICOM_TAGS_ENUM.PhysicalDeltaX:
                                    reg.PhysicalDeltaX = Convert.ToDouble(el.Value);
                                    break;
                                case DICOM_TAGS_ENUM.PhysicalDeltaY:
                                    reg.PhysicalDeltaY = Convert.ToDouble(el.Value);
                                    break;
                                case DICOM_TAGS_ENUM.ReferencePixelX0:
                                    reg.ReferencePixelX0 = Convert.ToDouble(el.Value);
                                    break;
                                case DICOM_TAGS_ENUM.ReferencePixelY0:
                                    reg.ReferencePixelY0 = Convert.ToDouble(el.Value);
                                    break;
                                case DICOM_TAGS_ENUM.ReferencePixelPhysicalValueX:
                                    reg.ReferencePixelPhysicalValueX = Convert.ToDouble(el.Value);
                                    break;
                                case DICOM_TAGS_ENUM.ReferencePixelPhysicalValueY:
                                    reg.ReferencePixelPhysicalValueY = Convert.ToDouble(el.Value);
                                    break;
                                case DICOM_TAGS_ENUM.RegionSpatialFormat:
                                    reg.RegionSpatialFormat = Convert.ToInt32(el.Value);
                                    break;
                                case DICOM_TAGS_ENUM.RegionDataType:
                                    reg.RegionDataType = Convert.ToInt32(el.Value);
                                    break;
                                case DICOM_TAGS_ENUM.TransducerFrequency:
                                    reg.TransducerFrequency = Convert.ToDouble(el.Value);
                                    break;
                                case DICOM_TAGS_ENUM.PulseRepetitionFrequency:
                                    reg.PulseRepetitionFrequency = Convert.ToDouble(el.Value);
                                    break;

                                case DICOM_TAGS_ENUM.DopplerCorrectionAngle:
                                    reg.DopplerCorrectionAngle = Convert.ToDouble(el.Value);
                                    break;
                                case DICOM_TAGS_ENUM.RegionFlags:
                                    reg.RegionFlags = Convert.ToInt32(el.Value);
                                    break;
                                case DICOM_TAGS_ENUM.SteeringAngle:
                                    reg.SteeringAngle = Convert.ToDouble(el.Value);
                                    break;
                                case DICOM_TAGS_ENUM.DopplerSampleVolumeXPosition:
                                    reg.DopplerSampleVolumeXPosition = Convert.ToDouble(el.Value);
                                    break;
                                case DICOM_TAGS_ENUM.DopplerSampleVolumeYPosition:
                                    reg.DopplerSampleVolumeYPosition = Convert.ToDouble(el.Value);
                                    break;
                                case DICOM_TAGS_ENUM.TMLinePositionX0:
                                    reg.TMLinePositionX0 = Convert.ToDouble(el.Value);
                                    break;
                                case DICOM_TAGS_ENUM.TMLinePositionY0:
                                    reg.TMLinePositionY0 = Convert.ToDouble(el.Value);
                                    break;
                                case DICOM_TAGS_ENUM.TMLinePositionX1:
                                    reg.TMLinePositionX1 = Convert.ToDouble(el.Value);
                                    break;
                                case DICOM_TAGS_ENUM.TMLinePositionY1:
                                    reg.TMLinePositionY1 = Convert.ToDouble(el.Value);
                                    break;
                                // Tags not listed here are ignored, so the row keeps whatever
                                // value NewUS_REGIONSRow gave that column.
                                default:
                                    break;
                            }
                        }
                        catch (Exception) { }
                        dcxIt.Next();
                    }
                    // The element iterator is released before the row is added, after its last
                    // Next call.
                    if (System.Runtime.InteropServices.Marshal.IsComObject(dcxIt)) System.Runtime.InteropServices.Marshal.ReleaseComObject(dcxIt);
                    // The row joins the table only after all its elements have been read.
                    tblRegions.Rows.Add(reg);
                }
                // Each item object is released inside the loop, before moving to the next item.
                if (System.Runtime.InteropServices.Marshal.IsComObject(regionObj)) System.Runtime.InteropServices.Marshal.ReleaseComObject(regionObj);

                it.Next();
            }
            // The sequence iterator is released last, after every item has been read and released.
            if (System.Runtime.InteropServices.Marshal.IsComObject(it)) System.Runtime.InteropServices.Marshal.ReleaseComObject(it);
        }
        #endregion
    }
}
