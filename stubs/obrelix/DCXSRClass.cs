// Stand-in for the OBRELIX toolkit class DCXSRClass (see README.md).
namespace minoVel
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

    /// <summary>
    /// Builds an SR document (Basic Text SR as the callers use it, PS3.3 A.35.1): a content tree of CONTAINER and TEXT
    /// items with DCM codes, and the SR Document General and Content modules. Patient, study and series come from the
    /// caller. Code meanings come from the built-in list or the dictionary file (lines "code;meaning",
    /// "code&lt;TAB&gt;meaning" or "code;scheme;meaning"); an unknown code shows as its value.
    /// </summary>
    public class DCXSRClass : IDCXSR, DCXSR
    {
        class Item { public string Code, Type, Text; public SR_CONTINUITY Continuity; public Item Parent; public List<Item> Children = new List<Item>(); }

        readonly Dictionary<string, string[]> codes = new Dictionary<string, string[]>
        {
            { "121362", new[] { "DCM", "Preliminary Report" } }, { "121064", new[] { "DCM", "Current Procedure Descriptions" } },
            { "121065", new[] { "DCM", "Procedure Description" } }, { "121070", new[] { "DCM", "Findings" } },
            { "121106", new[] { "DCM", "Comment" } },
        };
        string sopClass, sopInstance;
        Item root, current;

        public virtual void OpenDictionary(string filename)
        {
            if (!File.Exists(filename)) return;
            foreach (string line in File.ReadAllLines(filename))
            {
                string[] f = line.Split('\t', ';');
                if ((f.Length == 2 || f.Length == 3) && f[0].Trim().Length > 0 && f[f.Length - 1].Trim().Length > 0)
                    codes[f[0].Trim()] = new[] { f.Length == 3 && f[1].Trim().Length > 0 ? f[1].Trim() : "DCM", f[f.Length - 1].Trim() };
            }
        }

        public virtual void CreateNewReport(string sop_class_uid, string title_code)
        {
            sopClass = sop_class_uid;
            sopInstance = new DCXUID().CreateUID(UID_TYPE.UID_TYPE_INSTANCE);
            root = current = new Item { Code = title_code, Type = "CONTAINER", Continuity = SR_CONTINUITY.SR_SEPARATE };
        }

        public virtual void AddDictContainer(string code, SR_CONTINUITY continuity)
        {
            current = Add(new Item { Code = code, Type = "CONTAINER", Continuity = continuity });
        }

        public virtual void AddDictTextValue(string code, string text) { Add(new Item { Code = code, Type = "TEXT", Text = text ?? "" }); }

        public virtual void UpOneLevel() { if (current != null && current.Parent != null) current = current.Parent; }

        /// <summary>A new object each time, with the report's SOP Instance UID; Content Date/Time are now.</summary>
        public virtual DCXOBJ Object
        {
            get
            {
                if (root == null) throw new System.Runtime.InteropServices.COMException("No report: call CreateNewReport first", unchecked((int)0x8000FFFF));
                DCXOBJ obj = Content(root, false);
                DateTime now = DateTime.Now;
                Put(obj, 0x00080016, sopClass);
                Put(obj, 0x00080018, sopInstance);
                Put(obj, 0x00080023, now.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
                Put(obj, 0x00080033, now.ToString("HHmmss", CultureInfo.InvariantCulture));
                Put(obj, 0x00080060, "SR");
                Put(obj, 0x00081111, null);
                Put(obj, 0x00200013, "1");
                Put(obj, 0x0040A372, null);
                Put(obj, 0x0040A491, "COMPLETE");
                Put(obj, 0x0040A493, "UNVERIFIED");
                return obj;
            }
        }

        Item Add(Item item)
        {
            if (current == null) throw new System.Runtime.InteropServices.COMException("No report: call CreateNewReport first", unchecked((int)0x8000FFFF));
            item.Parent = current;
            current.Children.Add(item);
            return item;
        }

        DCXOBJ Content(Item item, bool child)
        {
            var obj = new DCXOBJ();
            string[] code;
            if (!codes.TryGetValue(item.Code ?? "", out code)) code = new[] { "DCM", item.Code };
            if (child) Put(obj, 0x0040A010, "CONTAINS");
            Put(obj, 0x0040A040, item.Type);
            Put(obj, 0x0040A043, Seq(Code(item.Code, code[0], code[1])));
            if (item.Type == "CONTAINER") Put(obj, 0x0040A050, item.Continuity == SR_CONTINUITY.SR_CONTINUOUS ? "CONTINUOUS" : "SEPARATE");
            if (item.Text != null) Put(obj, 0x0040A160, item.Text);
            if (item.Children.Count > 0)
            {
                var seq = new DCXOBJIterator();
                foreach (Item c in item.Children) seq.Insert(Content(c, true));
                Put(obj, 0x0040A730, seq);
            }
            return obj;
        }

        /// <summary>Inserts an element with the value (null = empty; a DCXOBJIterator for a sequence).</summary>
        internal static void Put(DCXOBJ obj, int tag, object value)
        {
            var e = new DCXELM();
            e.Init(tag);
            if (value != null) e.Value = value;
            obj.insertElement(e);
        }

        internal static DCXOBJIterator Seq(params DCXOBJ[] items)
        {
            var seq = new DCXOBJIterator();
            foreach (DCXOBJ i in items) seq.Insert(i);
            return seq;
        }

        internal static DCXOBJ Code(string value, string scheme, string meaning)
        {
            var obj = new DCXOBJ();
            Put(obj, 0x00080100, value);
            Put(obj, 0x00080102, scheme);
            Put(obj, 0x00080104, meaning);
            return obj;
        }
    }
}
