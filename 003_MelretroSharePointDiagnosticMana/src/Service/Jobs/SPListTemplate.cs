/*
 * Plain data holder for one list template; its fields stay zero or null until callers set them.
 */
namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs
{
    public class SPListTemplate
    {
        public SPListTemplate()
        {
            
        }

        public int ID;
        public string Name;
        public string DisplayName;
        public int BaseType;
    }
}
