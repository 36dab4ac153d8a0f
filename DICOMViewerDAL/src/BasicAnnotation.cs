/*
 * Base of the annotations of a presentation state (text objects and graphic objects). It writes
 * point lists as DICOM multi-valued strings and draws one annotation on an image. PIXEL
 * coordinates are image coordinates, column then row, with 0\0 at the top-left corner of the first
 * pixel; DISPLAY coordinates are fractions of the displayed area, 0\0 at its top-left corner and
 * 1\1 at its bottom-right corner (PS3.3 C.10.5).
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;

namespace DICOMViewerDAL
{
    public class BasicAnnotation
    {
        /// <summary>
        /// Annotations are drawn in the recommended grayscale of the default layer, 65535 (white).
        /// </summary>
        private static readonly Color AnnotationColor = Color.White;

        /// <summary>
        /// Writes the points as backslash-separated values, x before y, with the invariant decimal
        /// point: two points (10.5,20) and (30,40) give "10.5\20\30\40".
        /// </summary>
        public static string GetStringForValueArray(PointF[] points)
        {
            return string.Join("\\", points.Select(p => p.X.ToString(CultureInfo.InvariantCulture) + "\\" + p.Y.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Draws one annotation. type is TEXT, with the bounding box corners as points, or a graphic
        /// type: POINT, POLYLINE, INTERPOLATED, CIRCLE (the centre, then a point on the circle) or
        /// ELLIPSE (the ends of the major axis, then the ends of the minor axis). DISPLAY points are
        /// placed in the displayed area, or in the whole image when there is none.
        /// </summary>
        protected void Draw(Graphics g, string units, string type, bool filled, DisplayedArea da, PointF[] pts, string text)
        {
            if (pts == null || pts.Length == 0)
                return;
            PointF[] p = pts.Select(pt => ToImagePoint(g, units, da, pt)).ToArray();
            using (Pen pen = new Pen(AnnotationColor))
            using (Brush brush = new SolidBrush(AnnotationColor))
            {
                switch (type)
                {
                    case "TEXT":
                        if (p.Length < 2 || string.IsNullOrEmpty(text))
                            break;
                        using (Font font = new Font("Verdana", 10))
                            g.DrawString(text, font, brush, RectangleF.FromLTRB(Math.Min(p[0].X, p[1].X), Math.Min(p[0].Y, p[1].Y), Math.Max(p[0].X, p[1].X), Math.Max(p[0].Y, p[1].Y)));
                        break;
                    case "POINT":
                        foreach (PointF c in p)
                        {
                            g.DrawLine(pen, c.X - 3, c.Y, c.X + 3, c.Y);
                            g.DrawLine(pen, c.X, c.Y - 3, c.X, c.Y + 3);
                        }
                        break;
                    case "POLYLINE":
                        if (p.Length < 2)
                            break;
                        if (filled) g.FillPolygon(brush, p); else g.DrawLines(pen, p);
                        break;
                    case "INTERPOLATED":
                        if (p.Length < 2)
                            break;
                        if (filled) g.FillClosedCurve(brush, p); else g.DrawCurve(pen, p);
                        break;
                    case "CIRCLE":
                        if (p.Length < 2)
                            break;
                        float r = Distance(p[0], p[1]);
                        RectangleF circle = new RectangleF(p[0].X - r, p[0].Y - r, 2 * r, 2 * r);
                        if (filled) g.FillEllipse(brush, circle); else g.DrawEllipse(pen, circle);
                        break;
                    case "ELLIPSE":
                        if (p.Length < 4)
                            break;
                        float a = Distance(p[0], p[1]) / 2, b = Distance(p[2], p[3]) / 2;
                        PointF centre = new PointF((p[0].X + p[1].X) / 2, (p[0].Y + p[1].Y) / 2);
                        using (GraphicsPath path = new GraphicsPath())
                        using (Matrix rotation = new Matrix())
                        {
                            path.AddEllipse(centre.X - a, centre.Y - b, 2 * a, 2 * b);
                            rotation.RotateAt((float)(Math.Atan2(p[1].Y - p[0].Y, p[1].X - p[0].X) * 180 / Math.PI), centre);
                            path.Transform(rotation);
                            if (filled) g.FillPath(brush, path); else g.DrawPath(pen, path);
                        }
                        break;
                }
            }
        }

        private static PointF ToImagePoint(Graphics g, string units, DisplayedArea da, PointF pt)
        {
            if (units != "DISPLAY")
                return pt;
            RectangleF area = g.VisibleClipBounds;
            if (da != null)
            {
                // The corners name the first and last pixels shown (from 1), so the area runs from
                // StartPoint - 1 to StartPoint + Width in image coordinates.
                DisplayedAreaDrawingInfo info = da.GetMyDrawingInfo();
                area = new RectangleF(info.StartPoint.X - 1, info.StartPoint.Y - 1, info.Width + 1, info.Height + 1);
            }
            return new PointF(area.X + pt.X * area.Width, area.Y + pt.Y * area.Height);
        }

        private static float Distance(PointF p1, PointF p2)
        {
            return (float)Math.Sqrt((p2.X - p1.X) * (p2.X - p1.X) + (p2.Y - p1.Y) * (p2.Y - p1.Y));
        }
    }
}
