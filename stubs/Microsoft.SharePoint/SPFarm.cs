// Stand-in for the administration part of the SharePoint object model, a host program that can't be
// had here. It holds only the members PageUtil and the web part call: the farm this machine is
// joined to, its servers and their service instances, the content databases and the web
// applications they belong to. Nothing here reads a configuration database: the farm is whatever
// its caller sets up in SPFarm.Local (none, by default, so this machine is not joined).
using System;
using System.Collections.Generic;

namespace Microsoft.SharePoint.Administration
{
    public class SPFarm
    {
        /// <summary>The farm this machine is joined to, set up by the caller; null when not joined.</summary>
        public static SPFarm Local { get; set; }

        public static bool Joined
        {
            get { return Local != null; }
        }

        public SPFarm(string name, string displayName)
        {
            Id = Guid.NewGuid();
            Name = name;
            DisplayName = displayName;
            Servers = new List<SPServer>();
            Services = new SPServiceCollection();
        }

        public Guid Id { get; private set; }

        /// <summary>The name of the farm's configuration database.</summary>
        public string Name { get; private set; }

        public string DisplayName { get; private set; }

        /// <summary>The farm an object belongs to; for the farm, itself.</summary>
        public SPFarm Farm
        {
            get { return this; }
        }

        public List<SPServer> Servers { get; private set; }

        public SPServiceCollection Services { get; private set; }

        /// <summary>The web applications whose content databases the farm's servers hold.</summary>
        internal IEnumerable<SPWebApplication> WebApplications()
        {
            List<SPWebApplication> found = new List<SPWebApplication>();
            foreach (SPServer server in Servers)
                foreach (SPServiceInstance inst in server.ServiceInstances)
                    if (inst is SPDatabaseServiceInstance)
                        foreach (SPDatabase db in ((SPDatabaseServiceInstance)inst).Databases)
                            if (db is SPContentDatabase && !found.Contains(((SPContentDatabase)db).WebApplication))
                                found.Add(((SPContentDatabase)db).WebApplication);
            return found;
        }
    }

    public enum SPServerRole
    {
        Invalid,
        WebFrontEnd,
        Application,
        SingleServer
    }

    public class SPServer
    {
        public SPServer(string address, SPServerRole role)
        {
            Address = address;
            Role = role;
            ServiceInstances = new List<SPServiceInstance>();
        }

        public string Address { get; private set; }

        public SPServerRole Role { get; private set; }

        public List<SPServiceInstance> ServiceInstances { get; private set; }
    }

    public class SPService
    {
        public SPService(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class SPServiceCollection : List<SPService>
    {
        /// <summary>The service of type T with the given name (the farm's default ones have an empty name), or null.</summary>
        public T GetValue<T>(string name) where T : SPService
        {
            foreach (SPService service in this)
                if (service is T && service.Name == name)
                    return (T)service;
            return null;
        }
    }

    public class SPWebService : SPService
    {
        public SPWebService(string name, SPDatabaseServiceInstance defaultDatabaseInstance)
            : base(name)
        {
            DefaultDatabaseInstance = defaultDatabaseInstance;
        }

        public SPDatabaseServiceInstance DefaultDatabaseInstance { get; private set; }
    }

    public class SPServiceInstance
    {
        public SPServiceInstance(SPServer server)
        {
            Server = server;
        }

        public SPServer Server { get; private set; }
    }

    /// <summary>A front-end web server's web service on one server.</summary>
    public class SPWebServiceInstance : SPServiceInstance
    {
        public SPWebServiceInstance(SPServer server)
            : base(server)
        {
        }
    }

    /// <summary>A database server on one farm server, with the databases it holds.</summary>
    public class SPDatabaseServiceInstance : SPServiceInstance
    {
        public SPDatabaseServiceInstance(SPServer server)
            : base(server)
        {
            Databases = new List<SPDatabase>();
        }

        public List<SPDatabase> Databases { get; private set; }
    }

    public class SPDatabase
    {
        public SPDatabase(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class SPContentDatabase : SPDatabase
    {
        public SPContentDatabase(string name, SPWebApplication webApplication)
            : base(name)
        {
            WebApplication = webApplication;
        }

        public SPWebApplication WebApplication { get; private set; }
    }

    public class SPWebApplication
    {
        public SPWebApplication(string displayName)
        {
            Id = Guid.NewGuid();
            DisplayName = displayName;
            Sites = new List<SPSite>();
        }

        public Guid Id { get; private set; }

        public string DisplayName { get; private set; }

        /// <summary>The web application's site collections.</summary>
        public List<SPSite> Sites { get; private set; }
    }
}
