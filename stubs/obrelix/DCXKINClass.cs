// Stand-in for the OBRELIX toolkit class DCXKINClass (see README.md).
namespace minoVel
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// Key Object Selection document (PS3.3 A.59) over the instances added, as an IHE IOCM rejection note: the callers
    /// add the originals of images replaced by edited copies, so the title is (113001, DCM, "Rejected for Quality
    /// Reasons"), TID 2010. Patient and study come from the first instance added; the document gets a new series.
    /// Object returns the same document until another instance is added.
    /// </summary>
    public class DCXKINClass : IDCXKIN, DCXKIN
    {
        static readonly int[] PatientStudy = { 0x00080005, 0x00080020, 0x00080030, 0x00080050, 0x00080090, 0x00100010, 0x00100020, 0x00100030, 0x00100040, 0x0020000D, 0x00200010 };

        struct Ref { public string SopClass, SopInstance, Series, Study; public bool Image; }

        readonly List<Ref> refs = new List<Ref>();
        DCXOBJ header, document;

        public virtual void AddFromFile(string filename)
        {
            var obj = new DCXOBJ();
            obj.openFile(filename);
            AddFromObject(obj);
        }

        public virtual void AddFromObject(DCXOBJ obj)
        {
            var r = new Ref { SopClass = Str(obj, 0x00080016), SopInstance = Str(obj, 0x00080018), Series = Str(obj, 0x0020000E), Study = Str(obj, 0x0020000D), Image = obj.GetElement(0x7FE00010) != null };
            if (r.SopClass == "" || r.SopInstance == "") throw new System.Runtime.InteropServices.COMException("The object has no SOP Class or Instance UID", unchecked((int)0x80070057));
            if (refs.Any(x => x.SopInstance == r.SopInstance)) return;
            if (header == null)
            {
                header = new DCXOBJ();
                foreach (int tag in PatientStudy)
                {
                    DCXELM e = obj.GetElement(tag);
                    if (e != null) header.insertElement(e); else DCXSRClass.Put(header, tag, null);
                }
            }
            refs.Add(r);
            document = null;
        }

        public virtual DCXOBJ Object
        {
            get
            {
                if (document != null) return document;
                if (header == null) throw new System.Runtime.InteropServices.COMException("No instance added", unchecked((int)0x8000FFFF));
                var obj = new DCXOBJ();
                DCXELMIterator it = header.iterator();
                for (; !it.AtEnd(); it.Next()) obj.insertElement(it.Get());
                DateTime now = DateTime.Now;
                var uid = new DCXUID();
                DCXSRClass.Put(obj, 0x00080016, "1.2.840.10008.5.1.4.1.1.88.59");
                DCXSRClass.Put(obj, 0x00080018, uid.CreateUID(UID_TYPE.UID_TYPE_INSTANCE));
                DCXSRClass.Put(obj, 0x00080023, now.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
                DCXSRClass.Put(obj, 0x00080033, now.ToString("HHmmss", CultureInfo.InvariantCulture));
                DCXSRClass.Put(obj, 0x00080060, "KO");
                DCXSRClass.Put(obj, 0x00080070, null);
                DCXSRClass.Put(obj, 0x00081111, null);
                DCXSRClass.Put(obj, 0x0020000E, uid.CreateUID(UID_TYPE.UID_TYPE_SERIES));
                DCXSRClass.Put(obj, 0x00200011, "1");
                DCXSRClass.Put(obj, 0x00200013, "1");
                DCXSRClass.Put(obj, 0x0040A040, "CONTAINER");
                DCXSRClass.Put(obj, 0x0040A043, DCXSRClass.Seq(DCXSRClass.Code("113001", "DCM", "Rejected for Quality Reasons")));
                DCXSRClass.Put(obj, 0x0040A050, "SEPARATE");
                var template = new DCXOBJ();
                DCXSRClass.Put(template, 0x00080105, "DCMR");
                DCXSRClass.Put(template, 0x0040DB00, "2010");
                DCXSRClass.Put(obj, 0x0040A504, DCXSRClass.Seq(template));

                var evidence = new DCXOBJIterator();
                foreach (var study in refs.GroupBy(r => r.Study))
                {
                    var seriesSeq = new DCXOBJIterator();
                    foreach (var series in study.GroupBy(r => r.Series))
                    {
                        var s = new DCXOBJ();
                        DCXSRClass.Put(s, 0x00081199, DCXSRClass.Seq(series.Select(SopReference).ToArray()));
                        DCXSRClass.Put(s, 0x0020000E, series.Key);
                        seriesSeq.Insert(s);
                    }
                    var st = new DCXOBJ();
                    DCXSRClass.Put(st, 0x00081115, seriesSeq);
                    DCXSRClass.Put(st, 0x0020000D, study.Key);
                    evidence.Insert(st);
                }
                DCXSRClass.Put(obj, 0x0040A375, evidence);

                var content = new DCXOBJIterator();
                foreach (Ref r in refs)
                {
                    var item = new DCXOBJ();
                    DCXSRClass.Put(item, 0x00081199, DCXSRClass.Seq(SopReference(r)));
                    DCXSRClass.Put(item, 0x0040A010, "CONTAINS");
                    DCXSRClass.Put(item, 0x0040A040, r.Image ? "IMAGE" : "COMPOSITE");
                    content.Insert(item);
                }
                DCXSRClass.Put(obj, 0x0040A730, content);
                return document = obj;
            }
        }

        static DCXOBJ SopReference(Ref r)
        {
            var o = new DCXOBJ();
            DCXSRClass.Put(o, 0x00081150, r.SopClass);
            DCXSRClass.Put(o, 0x00081155, r.SopInstance);
            return o;
        }

        static string Str(DCXOBJ obj, int tag)
        {
            DCXELM e = obj.GetElement(tag);
            return e == null || e.Value == null ? "" : e.Value.ToString().Trim();
        }
    }
}
