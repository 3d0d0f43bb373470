/*
 * Base class for section handlers. It keeps the database and section name, both checked at
 * construction, and gives every ISectionHandler member a default: the state hooks and Complete do
 * nothing, ComputeActualDestination returns its input, Extrapolate and Interpolate return a new
 * empty collection, and Name throws unless a subclass overrides it.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Brimerel.Automation.Motion.Framework.MotionData
{
    internal abstract class SectionHandler : ISectionHandler
    {
        private IDatabase database;
        private string sectionName;

        public IDatabase Database
        { get { return database; } }

        public string SectionName
        { get { return sectionName; } }

        public virtual string Name
        { get { throw new NotImplementedException(); } }

        public virtual void CreateState()
        {
        }

        public virtual void DeleteState()
        {
        }

        public virtual void RenameState(string newSectionName)
        {
            // Only the stored name changes here; the constructor is the place in this class that
            // checks a name with SectionNameIsValid.
            sectionName = newSectionName;
        }

        public virtual void Complete(string operationName, string locationName)
        {
        }

        public virtual string ComputeActualDestination(string destination)
        {
            return destination;
        }

        public virtual Collection<Item> Extrapolate(IEnumerable<Item> items)
        {
            return new Collection<Item>();
        }

        public virtual Collection<Item> Interpolate(IEnumerable<Item> items)
        {
            return new Collection<Item>();
        }

        protected SectionHandler(IDatabase database, string sectionName)
        {
            if (database == null)
                throw new ArgumentNullException("database");
            // A name such as "cell_1.A" passes, while "1cell" fails because the first character
            // must be a letter or underscore; a null name throws ArgumentNullException from the
            // regex match instead.
            if (!DBConfiguration.SectionNameIsValid(sectionName))
                throw new ArgumentException(Resources.invalidDatabaseSectionName, "sectionName");
            this.database = database;
            this.sectionName = sectionName;
        }
    }
}
