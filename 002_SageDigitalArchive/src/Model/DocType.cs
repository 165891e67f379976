/*
 * Describes a registered document type: a fixed name plus target, description, icon and agent.
 * DocStoreItem uses the icon as a fallback picture and the agent to build thumbnails.
 */
namespace Sage.DigitalArchive.Model
{
    public class DocType
    {        
        public DocType(string name)
        {           
            this.Name = name;
        }

        public string Name {get; private set;}

        public string Target { get; set; }

        public string Description { get; set; }

        public System.Drawing.Image Icon { get; set; }

        public IDocTypeAgent Agent { get; set; }        
    }
}
