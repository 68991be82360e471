/*
 * Holds a name and integer id pair, set in the constructor and changeable later through unchecked
 * read-write properties.
 */
namespace ComponentsLib
{
    internal class DepartmentNameIDTouple
    {
        private string name;
        private int id;

        /// <summary>
        /// Stores both values as given; a null name is kept and returned unchanged.
        /// </summary>
        public DepartmentNameIDTouple(string name, int id)
        {
            this.name = name;
            this.id = id;
        }

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        public int Id
        {
            get
            {
                return id;
            }

            set
            {
                id = value;
            }
        }
    }
}
