using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Markup;
using System.Data.Common;
using System.Data;

namespace DaldaVia.Data.Install
{
    /// <summary>
    /// Represents a collection of installation components.
    /// </summary>
    public class InstallationComponentCollection : Collection<InstallationComponent>
    {
        /// <summary>
        /// Per-instance lock so the duplicate check and the insert happen as one step for
        /// concurrent adds to the same collection.
        /// </summary>
        private object collectionLockObject = new object();

        /// <summary>
        /// Inserts an element into the <see cref="T:System.Collections.ObjectModel.Collection`1"/> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which <paramref name="item"/> should be inserted.</param>
        /// <param name="item">The object to insert.</param>
        /// <exception cref="ArgumentNullException"><paramref name="item"/> is null.</exception>
        /// <exception cref="ArgumentException">Item is already contained in collection.</exception>
        protected override void InsertItem(int index, InstallationComponent item)
        {
            // Checked before taking the lock, since ContainsComponent dereferences item.
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            lock (collectionLockObject)
            {
                // Duplicates are rejected by reference, by equal ComponentUuid, or by presence
                // anywhere inside a nested group.
                if (ContainsComponent(item))
                {
                    throw new ArgumentException("Specified item is already in collection.", "item");
                }
                base.InsertItem(index, item);
            }

        }

        /// <summary>
        /// Sets the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to replace.</param>
        /// <param name="item">The new value for the element at the specified index.</param>
        /// <exception cref="ArgumentNullException"><paramref name="item"/> is null.</exception>
        /// <exception cref="ArgumentException">Item is already contained in collection.</exception>
        protected override void SetItem(int index, InstallationComponent item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            lock (collectionLockObject)
            {
                // The item being replaced is still in the collection, so setting a slot to the
                // same item or one with its UUID skips the duplicate check.
                InstallationComponent existing = this[index];
                bool replacesSelf = (object)existing == (object)item || existing.ComponentUuid == item.ComponentUuid;
                if (!replacesSelf && ContainsComponent(item))
                {
                    throw new ArgumentException("Specified item is already in collection.", "item");
                }
                base.SetItem(index, item);
            }
        }

        private bool ContainsComponent(InstallationComponent item)
        {
            // Recursion only goes downward into groups held here; an item already in a parent
            // collection is not seen.
            Func<InstallationComponent, bool> predicate = c =>
                 (object)c == (object)item || c.ComponentUuid == item.ComponentUuid ||

                 //true if c is an InstallationGroup and its recursive collection contains the item
                 ((c is InstallationGroup) && ((InstallationGroup)c).Components.ContainsComponent(item));

            return this.Where(predicate).FirstOrDefault() != null;

        }
    }


    /// <summary>
    /// Represents a component that can be installed by the database installer.
    /// </summary>
    public abstract class InstallationComponent
    {
        internal abstract void DispatchVisitor(InstallationComponentVisitor visitor);

        /// <summary>
        /// Each instance gets a fresh UUID, so two separately built components never collide unless
        /// a UUID is assigned explicitly.
        /// </summary>
        Guid componentUuid = Guid.NewGuid();
        /// <summary>
        /// Unique identifier for a component used to prevent multiple inclusion.
        /// </summary>
        public Guid ComponentUuid
        {
            get { return componentUuid; }
            set { componentUuid = value; }
        }

        string invariantFriendlyName = string.Empty;
        /// <summary>
        /// A language invariant name for display purposes.
        /// </summary>
        public string InvariantFriendlyName
        {
            get { return invariantFriendlyName; }
            set { invariantFriendlyName = value; }
        }

        /// <summary>
        /// Components are mandatory unless marked otherwise.
        /// </summary>
        bool mandatory = true;
        /// <summary>
        /// If true, failure to install this component will cause complete rollback of
        /// installation.
        /// </summary>
        public bool Mandatory
        {
            get { return mandatory; }
            set { mandatory = value; }
        }

        /// <summary>
        /// "All" is a sentinel meaning no provider restriction and skips the registry lookup.
        /// </summary>
        private string providerInvariantName = "All";
        /// <summary>
        /// ProviderName of the ADO.NET data provider is the name Indicates that the component is specific to a certain ADO.NET provider. If the value is set to any value other than "All", the
        /// handler will only install this component if the target database is implented using the
        /// specified ADO.NET data providers.
        /// </summary>
        public string ProviderInvariantName
        {
            get { return providerInvariantName; }
            set
            {
                if (value != "All")
                {
                    // Column 2 of the factory table is matched against the name; the name must be
                    // registered on the machine when the value is assigned, not when installed.
                    if (DbProviderFactories.GetFactoryClasses().Rows.Cast<DataRow>().Where(row => (row[2]).ToString()==value).FirstOrDefault()==null)
                    {
                        throw new ArgumentException("Unknown provider name.", "value");

                    }
                }
                providerInvariantName = value;
            }
        }
    }

}
