/*
 * Holds one category name and whether it is unique; DocCategories creates these from names, where
 * a trailing "^" sets IsUnique.
 */
namespace Sage.DigitalArchive.Model
{
    public class DocCategory
    {
        public string Value {get; set;}
        public bool IsUnique { get; set; }

        public DocCategory()
        {
            IsUnique = false;
        }

        public DocCategory(string value, bool isUnique)
        {
            this.Value = value;
            this.IsUnique = isUnique;
        }
    }
}
