/*
 * A Grayscale Softcopy Presentation State (PS3.3 A.33.1): the patient, study and series it belongs
 * to, the images it applies to (Presentation State Relationship), its displayed areas, graphic
 * layers and graphic annotations. FromDICOM reads a PR object. The Add methods collect the
 * annotations of measurements, each in its own annotation item on the default layer, and ToDICOM
 * writes the whole state with a new SOP instance UID. DrawOnBitmap draws the annotations that
 * apply to one frame of one image.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using DICOMCommon;
using minoVel;

namespace DICOMViewerDAL
{
    public class DICOMPresentationModule
    {
        private const string GSPSSOPClassUID = "1.2.840.10008.5.1.4.1.1.11.1";
        /// <summary>
        /// The name of the layer a GraphicLayerModule has by default.
        /// </summary>
        private const string DefaultGraphicLayer = "LAYER 1";

        public string FilePath = "";
        public string PatientID = "";
        public string PatientName = "";
        public string PatientSex = "";
        public string PatientBirthDate = "";
        public string StudyID = "";
        public string StudyInstanceUID = "";
        public string StudyDate = "";
        public string StudyTime = "";
        public string AccessionNumber = "";
        public string SeriesInstanceUID = "";
        public string SeriesNumber = "";
        /// <summary>
        /// The series of the first Referenced Series Sequence item read, empty when there is none.
        /// </summary>
        public string FirstReferencedSeries = "";
        public GraphicAnnotationModule GraphicAnnotationModule = new GraphicAnnotationModule();
        public ReferencedSeriesModule ReferencedSeriesModule = new ReferencedSeriesModule();

        private bool _UseUnicode;
        private List<GraphicLayerModule> _GraphicLayers = new List<GraphicLayerModule>();

        /// <summary>
        /// useUnicode reads and writes the patient's name and ID as UTF-8 (ISO_IR 192).
        /// </summary>
        public DICOMPresentationModule(bool useUnicode)
        {
            _UseUnicode = useUnicode;
        }

        public void FromDICOM(DCXOBJ obj)
        {
            PatientID = DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.PatientID, _UseUnicode);
            PatientName = DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.PatientName, _UseUnicode);
            PatientSex = DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.PatientSex, false);
            PatientBirthDate = DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.PatientBirthDate, false);
            StudyID = DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.StudyID, false);
            StudyInstanceUID = DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.StudyInstanceUID, false);
            StudyDate = DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.StudyDate, false);
            StudyTime = DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.StudyTime, false);
            AccessionNumber = DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.AccessionNumber, false);
            SeriesInstanceUID = DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.SeriesInstanceUID, false);
            SeriesNumber = DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.SeriesNumber, false);

            ReferencedSeriesModule = new ReferencedSeriesModule(obj);
            FirstReferencedSeries = ReferencedSeriesModule.MySeries.Count > 0 ? ReferencedSeriesModule.MySeries[0].SeriesInstanceUID : "";
            foreach (DCXOBJ item in GetItems(obj, DICOM_TAGS_ENUM.GraphicLayerSequence))
                _GraphicLayers.Add(new GraphicLayerModule(item));
            GraphicAnnotationModule = new GraphicAnnotationModule(obj, ReferencedSeriesModule);
        }

        /// <summary>
        /// Writes the modules of the GSPS IOD: patient, study, series, equipment, presentation
        /// state identification and relationship, displayed area, graphic annotation, graphic layer,
        /// softcopy presentation LUT and SOP common, with a new SOP instance UID.
        /// </summary>
        public void ToDICOM(DCXOBJ obj)
        {
            if (_UseUnicode)
                DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.SpecificCharacterSet, false, "ISO_IR 192");
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.SOPClassUID, false, GSPSSOPClassUID);
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.SOPInstanceUID, false, new DCXUID().CreateUID(UID_TYPE.UID_TYPE_INSTANCE));

            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.PatientName, _UseUnicode, PatientName);
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.PatientID, _UseUnicode, PatientID);
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.PatientBirthDate, false, PatientBirthDate);
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.PatientSex, false, PatientSex);

            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.StudyInstanceUID, false, StudyInstanceUID);
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.StudyDate, false, StudyDate);
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.StudyTime, false, StudyTime);
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.ReferringPhysicianName, false);
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.StudyID, false, StudyID);
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.AccessionNumber, false, AccessionNumber);

            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.Modality, false, "PR");
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.SeriesInstanceUID, false, SeriesInstanceUID);
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.SeriesNumber, false, SeriesNumber);
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.Manufacturer, false);

            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.InstanceNumber, false, "1");
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.ContentLabel, false, "ANNOTATIONS");
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.ContentDescription, false);
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.PresentationCreationDate, false, DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.PresentationCreationTime, false, DateTime.Now.ToString("HHmmss", CultureInfo.InvariantCulture));
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.ContentCreatorName, false);
            ReferencedSeriesModule.ToDICOM(obj);

            GraphicAnnotationModule.ToDICOM(obj);
            if (_GraphicLayers.Count > 0)
                InsertSequence(obj, DICOM_TAGS_ENUM.GraphicLayerSequence, _GraphicLayers.Select(l => l.GetMyDICOM()));
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.PresentationLUTShape, false, "IDENTITY");
        }

        public bool IsMyStudy(string patientID, string studyInstanceUID)
        {
            return PatientID == patientID && StudyInstanceUID == studyInstanceUID;
        }

        /// <summary>
        /// True when the image is one of the referenced series' images.
        /// </summary>
        public bool IsMySOPInstance(string seriesInstanceUID, string sopInstanceUID)
        {
            return ReferencedSeriesModule.MySeries.Exists(s => s.SeriesInstanceUID == seriesInstanceUID && s.MyInstances.Any(i => i.SOPInstanceUID == sopInstanceUID));
        }

        public void AddDisplaydArea(PointF TopLeftCorner, PointF BottomRightCorner)
        {
            GraphicAnnotationModule.DisplayedAreas.Add(new DisplayedArea(TopLeftCorner, BottomRightCorner));
        }

        public void AddLine(PointF pnt1, PointF pnt2, string seriesUID, string sopInstanceUID, string sopClassUID, int frameNumber)
        {
            NewAnnotationSet(seriesUID, sopInstanceUID, sopClassUID, frameNumber).AddGraphic(new GraphicAnnotation(GraphicObjectType.Polyline, new PointF[] { pnt1, pnt2 }));
        }

        public void AddText(string text, PointF TopLeftCorner, PointF BottomRightCorner, string seriesUID, string sopInstanceUID, string sopClassUID, int frameNumber)
        {
            NewAnnotationSet(seriesUID, sopInstanceUID, sopClassUID, frameNumber).AddText(new TextAnnotation(text, TopLeftCorner, BottomRightCorner));
        }

        public void AddPoint(PointF pnt, string seriesUID, string sopInstanceUID, string sopClassUID, int frameNumber)
        {
            NewAnnotationSet(seriesUID, sopInstanceUID, sopClassUID, frameNumber).AddGraphic(new GraphicAnnotation(GraphicObjectType.Point, new PointF[] { pnt }));
        }

        /// <summary>
        /// Draws the annotations that apply to the frame (from 1) of the image, placed in the first
        /// displayed area that applies to it.
        /// </summary>
        public void DrawOnBitmap(Bitmap bitmap, string sopInstanceUID, int frameNumber)
        {
            DisplayedArea area = GraphicAnnotationModule.DisplayedAreas.Find(a => a.ReferencedImages == null || a.ReferencedImages.IsMySOPAndFrame(sopInstanceUID, frameNumber));
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                foreach (AnnotationSet set in GraphicAnnotationModule.AnnotationSets)
                {
                    if (set.AppliesTo(sopInstanceUID, frameNumber))
                        set.Draw(g, area);
                }
            }
        }

        /// <summary>
        /// The image joins the referenced series, and the default layer is declared, before the
        /// new annotation item is added.
        /// </summary>
        private AnnotationSet NewAnnotationSet(string seriesUID, string sopInstanceUID, string sopClassUID, int frameNumber)
        {
            if (!IsMySOPInstance(seriesUID, sopInstanceUID))
                ReferencedSeriesModule.AddInstance(seriesUID, sopInstanceUID, sopClassUID);
            if (_GraphicLayers.Count == 0)
                _GraphicLayers.Add(new GraphicLayerModule());
            AnnotationSet set = new AnnotationSet(seriesUID, sopInstanceUID, sopClassUID, frameNumber, DefaultGraphicLayer);
            GraphicAnnotationModule.AnnotationSets.Add(set);
            return set;
        }

        /// <summary>
        /// The items of the object's sequence element, none when the element is absent.
        /// </summary>
        internal static List<DCXOBJ> GetItems(DCXOBJ obj, DICOM_TAGS_ENUM tag)
        {
            List<DCXOBJ> items = new List<DCXOBJ>();
            DCXELM e = obj.GetElement((int)tag);
            DCXOBJIterator it = e != null ? e.Value as DCXOBJIterator : null;
            for (; it != null && !it.AtEnd(); it.Next())
                items.Add(it.Get());
            return items;
        }

        internal static void InsertSequence(DCXOBJ obj, DICOM_TAGS_ENUM tag, IEnumerable<DCXOBJ> items)
        {
            DCXOBJIterator it = new DCXOBJIterator();
            foreach (DCXOBJ item in items)
                it.Insert(item);
            DCXFunctions.InsertElement(obj, tag, it);
        }
    }
}
