using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using DaldaVia.Data;

namespace DaldaVia.Windows.Controls
{
    /// <summary>
    /// Represents an entity object container storing parent and child nodes.
    /// </summary>
    public class TreeViewEntityObjectContainer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TreeViewEntityObjectContainer" /> class.
        /// </summary>
        public TreeViewEntityObjectContainer(EntityObject entityObject, string displayMemberPath, BitmapImage icon)
        {
            // Children starts empty and is filled by the combo box while it links parents, so a
            // container never has null children.
            this.Children = new ObservableCollection<TreeViewEntityObjectContainer>();

            this.EntityObject = entityObject;
            this.DisplayMemberPath = displayMemberPath;
            this.Icon = icon;
        }

        /// <summary>
        /// Gets the display member path.
        /// </summary>
        /// <value>
        /// The display member path.
        /// </value>
        public string DisplayMemberPath { get; private set; }

        /// <summary>
        /// Gets the entity object.
        /// </summary>
        /// <value>
        /// The entity object.
        /// </value>
        public EntityObject EntityObject { get; private set; }

        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        /// <value>
        /// The parent.
        /// </value>
        public TreeViewEntityObjectContainer Parent { get; set; }

        /// <summary>
        /// Gets the children.
        /// </summary>
        /// <value>
        /// The children.
        /// </value>
        public ObservableCollection<TreeViewEntityObjectContainer> Children { get; private set; }

        /// <summary>
        /// Gets the icon.
        /// </summary>
        /// <value>
        /// The icon.
        /// </value>
        public BitmapImage Icon { get; private set; }

        /// <summary>
        /// Gets the display value.
        /// </summary>
        /// <value>
        /// The display value.
        /// </value>
        public object DisplayValue
        {
            get
            {
                if (this.EntityObject == null)
                {
                    return null;
                }

                // Without a display path, the entity's own ToString is shown.
                if (string.IsNullOrEmpty(this.DisplayMemberPath))
                {
                    return this.EntityObject.ToString();
                }
                else
                {
                    return this.EntityObject.GetMember(this.DisplayMemberPath);
                }
            }
        }

        /// <summary>
        /// Gets the path.
        /// </summary>
        /// <returns>The path of the container.</returns>
        public string GetPath()
        {
            string path = this.EntityObject.ObjectUuid.ToString();

            TreeViewEntityObjectContainer currentParentContainer = this.Parent;
            while (currentParentContainer != null)
            {
                path = currentParentContainer.EntityObject.ObjectUuid.ToString() + "|" + path;
                currentParentContainer = currentParentContainer.Parent;
            }

            return path;
        }
    }
}
