// Plain stand-in of the host workbench: the data access of a manager (marks the data as needing a save).
using System;

namespace Siemens.Welrator.Hmi.Utah.Common.Base
{
    /// <summary>Data access of a manager.</summary>
    public class HmiDataAccess
    {
        private readonly HmiDatabaseAccess databaseAccess;

        internal HmiDataAccess(HmiContext context)
        {
            databaseAccess = new HmiDatabaseAccess(context);
        }

        public HmiDatabaseAccess DatabaseAccess
        {
            get { return databaseAccess; }
        }
    }

    /// <summary>The storage behind a context.</summary>
    public class HmiDatabaseAccess
    {
        private readonly HmiContext context;

        internal HmiDatabaseAccess(HmiContext context)
        {
            this.context = context;
        }

        /// <summary>Marks the context as modified (needing a save).</summary>
        public void OnNeedsSave(Type type)
        {
            context.Modified = true;
        }
    }
}
