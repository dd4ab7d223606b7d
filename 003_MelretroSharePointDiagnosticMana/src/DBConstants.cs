namespace Melretro.SharePoint.DiagnosticManager.CoreServices
{
    /// <summary>
    /// DatabaseVersion is a const, so assemblies that use it copy the value at build time and must
    /// be rebuilt when it changes.
    /// </summary>
    public class DBConstants
    {
        //
        // Database version for checking matching DBs
        // updated to current SVN check-in and datetime when logs were modified or new recording introducted
        // preferable updated to sql management studio backup timestamps of clean database
        // please update accordingly, so we have a history when changes and additions were made to the database and can backup to it
        //  
        public const string DatabaseVersion = "Dev - 2012-05-15 02:06";

        public DBConstants()
        {
        }

    }
}
