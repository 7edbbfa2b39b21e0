	
/*
 * Holds a class name and a cell name, both fixed at construction.
 */
namespace ECComponentAssembly
{
	public class ClassTypeAndCellName
	{
		string m_sClassName;
		string m_sCellName;

		public ClassTypeAndCellName (string sClassName, string sCellName)
		{
			m_sClassName = sClassName;
			m_sCellName = sCellName;
		}

        public string ClassName
        {
            get { return m_sClassName; }
        }

        public string CellName
        {
            get { return m_sCellName; }
        }

		/// <summary>
		/// For class name A and cell name B, this gives "A - B".
		/// </summary>
		public override string ToString ()
		{
			return ClassName+" - "+CellName;
		}
	}
}
