// Stand-in for the OBRELIX toolkit class DCXDICOMDIRClass ; a compile-only placeholder for now.
namespace minoVel
{
    using System;

    public class DCXDICOMDIRClass : IDCXDICOMDIR, DCXDICOMDIR
    {
        public virtual void Init(string filename) { throw new NotSupportedException(); }
        public virtual void ScanAndCreate(string folder, APPLICATION_PROFILE profile, string fileset_id, bool recursive) { throw new NotSupportedException(); }
        public virtual DCXOBJIterator getPatientIterator() { throw new NotSupportedException(); }
        public virtual DCXOBJIterator getStudyIterator(string patient_id) { throw new NotSupportedException(); }
        public virtual DCXOBJIterator getSeriesIterator(string patient_id, string study_uid) { throw new NotSupportedException(); }
        public virtual DCXOBJIterator getSeriesLeafIterator(string patient_id, string study_uid, string series_uid) { throw new NotSupportedException(); }
    }
}
