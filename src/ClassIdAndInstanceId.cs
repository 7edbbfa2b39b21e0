	
/*
 * Describes one object instance by class id and instance id, with the class name looked up from
 * the class id at construction, an optional business key, and a quantity that callers may change
 * later.
 */
namespace ECComponentAssembly
{
	public class ClassIdAndInstanceId
	{
		int m_iClassId=0;
		int m_iInstanceId=0;
		string m_sClassName=string.Empty;
		double m_dQuantity=0.0;
		/// <summary>
		/// Stays empty unless the four-argument constructor supplies a key.
		/// </summary>
		string m_sBusinessKey=string.Empty;

		public ClassIdAndInstanceId (int iClassId, int iInstanceId)
		{
			m_iClassId = iClassId;
			m_iInstanceId = iInstanceId;
			// Each constructor resolves the name once here, so ClassName never triggers a lookup.
			m_sClassName = ODSDataWrapper.GetClassNameFromClassId(iClassId);
			m_dQuantity = 0.0;
		}
		public ClassIdAndInstanceId (int iClassId, int iInstanceId, double dQuantity)
		{
			m_iClassId = iClassId;
			m_iInstanceId = iInstanceId;
			m_sClassName = ODSDataWrapper.GetClassNameFromClassId(iClassId);
			m_dQuantity = dQuantity;
		}
		public ClassIdAndInstanceId (int iClassId, int iInstanceId, string sBusinessKey, double dQuantity)
		{
			m_iClassId = iClassId;
			m_iInstanceId = iInstanceId;
			m_sClassName = ODSDataWrapper.GetClassNameFromClassId(iClassId);
			m_dQuantity = dQuantity;
			m_sBusinessKey = sBusinessKey;
		}

        public int ClassId
        {
			get { return m_iClassId; }
        }
		public int InstanceId
		{
			get { return m_iInstanceId; }
		}
		public string ClassName
		{
			get { return m_sClassName; }
		}
		public string BusinessKey
		{
			get { return m_sBusinessKey; }
		}
		public double Quantity
		{
			get { return m_dQuantity;  }
			set { m_dQuantity = value; }
		}
		/// <summary>
		/// With class id 5 and instance id 12, this gives the class name followed by " - 5 - 12";
		/// quantity and business key are left out.
		/// </summary>
		public override string ToString ()
		{
			return m_sClassName+" - "+this.ClassId+" - "+this.InstanceId;
		}
	}
}
