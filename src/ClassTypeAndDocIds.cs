	
/*
 * Holds a class name with a document-id string, both fixed at construction and stored as given.
 */
namespace ECComponentAssembly
{
	public class ClassTypeAndDocIds
	{
		string m_sClassName;
		string m_sDocIds;

		public ClassTypeAndDocIds (string sClassName, string sDocIds)
		{
			m_sClassName = sClassName;
			m_sDocIds = sDocIds;
		}

        public string ClassName
        {
            get { return m_sClassName; }
        }

        public string DocumentIds
        {
            get { return m_sDocIds; }
        }

		/// <summary>
		/// Only the class name is shown; the document ids are omitted.
		/// </summary>
		public override string ToString ()
		{
			return ClassName;
		}
	}
}
