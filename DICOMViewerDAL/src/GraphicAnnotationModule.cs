/*
 * The displayed areas and the graphic annotations of a presentation state (PS3.3 C.10.4, C.10.5):
 * one DisplayedArea per Displayed Area Selection Sequence item and one AnnotationSet per Graphic
 * Annotation Sequence item.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DICOMCommon;
using minoVel;

namespace DICOMViewerDAL
{
    public class GraphicAnnotationModule
    {
        public List<AnnotationSet> AnnotationSets = new List<AnnotationSet>();
        public List<DisplayedArea> DisplayedAreas = new List<DisplayedArea>();

        public GraphicAnnotationModule()
        {
        }

        public GraphicAnnotationModule(DCXOBJ obj, ReferencedSeriesModule referencedSeries)
        {
            foreach (DCXOBJ item in DICOMPresentationModule.GetItems(obj, DICOM_TAGS_ENUM.DisplayedAreaSelectionSequence))
                DisplayedAreas.Add(new DisplayedArea(item));
            foreach (DCXOBJ item in DICOMPresentationModule.GetItems(obj, DICOM_TAGS_ENUM.GraphicAnnotationSequence))
                AnnotationSets.Add(new AnnotationSet(item, referencedSeries));
        }

        /// <summary>
        /// The Graphic Annotation Sequence is written only when there are annotations.
        /// </summary>
        public void ToDICOM(DCXOBJ obj)
        {
            DICOMPresentationModule.InsertSequence(obj, DICOM_TAGS_ENUM.DisplayedAreaSelectionSequence, DisplayedAreas.Select(a => a.GetMyDICOM()));
            if (AnnotationSets.Count > 0)
                DICOMPresentationModule.InsertSequence(obj, DICOM_TAGS_ENUM.GraphicAnnotationSequence, AnnotationSets.Select(s => s.GetMyDICOM()));
        }
    }

    /// <summary>
    /// One Graphic Annotation Sequence item: the images it applies to, its layer, and its text and
    /// graphic objects.
    /// </summary>
    public class AnnotationSet
    {
        /// <summary>
        /// Null when the item names no images, that is, when it applies to every image of the
        /// presentation state.
        /// </summary>
        public ReferencedImagesSeries ReferencedImages = null;

        private string _GraphicLayer;
        private List<TextAnnotation> _TextObjects = new List<TextAnnotation>();
        private List<GraphicAnnotation> _GraphicObjects = new List<GraphicAnnotation>();

        /// <summary>
        /// The item names its images without their series, so ReferencedImages takes the series
        /// that holds the first of them in the presentation state's referenced series.
        /// </summary>
        public AnnotationSet(DCXOBJ item, ReferencedSeriesModule referencedSeries)
        {
            _GraphicLayer = DCXFunctions.GetElementValueAsString(item, (int)DICOM_TAGS_ENUM.GraphicLayer, false);
            foreach (RelationshipSOPInstance inst in new ReferencedImagesSeries(item).MyInstances)
            {
                if (ReferencedImages == null)
                {
                    RelationshipSeries series = referencedSeries.MySeries.Find(s => s.MyInstances.Any(i => i.SOPInstanceUID == inst.SOPInstanceUID));
                    ReferencedImages = new ReferencedImagesSeries(series != null ? series.SeriesInstanceUID : "");
                }
                AddImage(inst.SOPInstanceUID, inst.SOPClassUID, inst.ReferencedFrameNumber);
            }
            foreach (DCXOBJ obj in DICOMPresentationModule.GetItems(item, DICOM_TAGS_ENUM.TextObjectSequence))
                _TextObjects.Add(new TextAnnotation(obj));
            foreach (DCXOBJ obj in DICOMPresentationModule.GetItems(item, DICOM_TAGS_ENUM.GraphicObjectSequence))
                _GraphicObjects.Add(new GraphicAnnotation(obj));
        }

        /// <summary>
        /// A set for one frame (from 1) of one image, on the given layer.
        /// </summary>
        public AnnotationSet(string seriesUID, string sopInstanceUID, string sopClassUID, int frameNumber, string graphicLayer)
        {
            _GraphicLayer = graphicLayer;
            ReferencedImages = new ReferencedImagesSeries(seriesUID);
            AddImage(sopInstanceUID, sopClassUID, frameNumber.ToString());
        }

        private void AddImage(string sopInstanceUID, string sopClassUID, string frameNumber)
        {
            ReferencedImages.AddInstance(sopInstanceUID, sopClassUID);
            ReferencedImages.MyInstances.Last().ReferencedFrameNumber = frameNumber;
        }

        public void AddText(TextAnnotation text)
        {
            _TextObjects.Add(text);
        }

        public void AddGraphic(GraphicAnnotation graphic)
        {
            _GraphicObjects.Add(graphic);
        }

        public bool AppliesTo(string sopInstanceUID, int frameNumber)
        {
            return ReferencedImages == null || ReferencedImages.IsMySOPAndFrame(sopInstanceUID, frameNumber);
        }

        public DCXOBJ GetMyDICOM()
        {
            DCXOBJ item = new DCXOBJ();
            if (ReferencedImages != null)
                DICOMPresentationModule.InsertSequence(item, DICOM_TAGS_ENUM.ReferencedImageSequence, ReferencedImages.MyInstances.Select(i => i.GetMyDICOM()));
            DCXFunctions.InsertElement(item, DICOM_TAGS_ENUM.GraphicLayer, false, _GraphicLayer);
            if (_TextObjects.Count > 0)
                DICOMPresentationModule.InsertSequence(item, DICOM_TAGS_ENUM.TextObjectSequence, _TextObjects.Select(t => t.GetMyDICOM()));
            if (_GraphicObjects.Count > 0)
                DICOMPresentationModule.InsertSequence(item, DICOM_TAGS_ENUM.GraphicObjectSequence, _GraphicObjects.Select(o => o.GetMyDICOM()));
            return item;
        }

        public void Draw(Graphics g, DisplayedArea da)
        {
            foreach (GraphicAnnotation graphic in _GraphicObjects)
                graphic.DrawMyGraphic(g, da);
            foreach (TextAnnotation text in _TextObjects)
                text.DrawMyText(g, da);
        }
    }
}
