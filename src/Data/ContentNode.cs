namespace Viewer.Data
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Viewer.Tool;

	/// <summary>
	/// A node of the content tree: it knows its name, children, state, editor, menu actions and
	/// whether it holds unsaved changes.
	/// </summary>
	public abstract class ContentNode
	{
		private string name;
		private bool changed = false;
		private ContentNode parent = null;
		private NodeCollection children = null;

		public event EventHandler DataChanged;
		public event EventHandler NameChanged;
		public event EventHandler StateChanged;

		/// <summary>
		/// A leaf has no children collection. Nodes made here start unchanged.
		/// </summary>
		protected ContentNode(string name, bool leaf)
		{
			this.name = name;
			if (!leaf)
				children = new NodeCollection(this);
		}

		public virtual string Name
		{
			get { return name; }
			set
			{
				name = value;
				changed = true;
				onNameChanged();
			}
		}

		/// <summary>
		/// The localization database's text for Name, else Name itself.
		/// </summary>
		[Browsable(false)]
		public virtual string DisplayName
		{
			get
			{
				string text = Localization.Lookup(Name);
				return (text != null) ? text : Name;
			}
		}

		[Browsable(false)]
		public virtual bool AllowNameEdit
		{
			get { return false; }
		}

		[Browsable(false)]
		public NodeCollection Children
		{
			get { return children; }
		}

		[Browsable(false)]
		public ContentNode Parent
		{
			get { return parent; }
			set { parent = value; }
		}

		[Browsable(false)]
		public virtual INodeState State
		{
			get { return null; }
		}

		[Browsable(false)]
		public bool Changed
		{
			get { return changed; }
			set { changed = value; }
		}

		[Browsable(false)]
		public virtual bool ShouldLoad
		{
			get { return false; }
		}

		public virtual void Load(bool force)
		{
		}

		public virtual void Click()
		{
		}

		/// <summary>
		/// Shows a property grid on this node; an edit marks the node changed and refreshes its
		/// text and state in the tree.
		/// </summary>
		public virtual void ShowEdit(Panel panel)
		{
			PropertyGrid grid = new PropertyGrid();
			grid.Dock = DockStyle.Fill;
			grid.ToolbarVisible = false;
			grid.SelectedObject = this;
			// A node that cannot be renamed here is not edited here at all.
			grid.Enabled = AllowNameEdit;
			grid.PropertyValueChanged += new PropertyValueChangedEventHandler(grid_PropertyValueChanged);
			panel.Controls.Add(grid);
		}

		private void grid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
		{
			changed = true;
			onNameChanged();
			NotifyStateChanged();
		}

		/// <summary>
		/// Adds this node and every node below it that holds unsaved changes.
		/// </summary>
		public void QueryUnload(NodeCollection changedNodes)
		{
			if (changed)
				changedNodes.Add(this);
			if (children != null)
				foreach (ContentNode c in children)
					c.QueryUnload(changedNodes);
		}

		public bool ContainsAnyChanges()
		{
			NodeCollection nc = new NodeCollection(true);
			QueryUnload(nc);
			return nc.Count > 0;
		}

		/// <summary>
		/// Marks this subtree saved; nodes that write a file override this and call it after.
		/// </summary>
		public virtual void Save(bool force)
		{
			changed = false;
			if (children != null)
				foreach (ContentNode c in children)
					c.Save(force);
		}

		public virtual DragDropEffects mayDrag(object sender, ItemDragEventArgs e)
		{
			return DragDropEffects.None;
		}

		public virtual DragDropEffects mayDrop(object sender, DragEventArgs e)
		{
			return DragDropEffects.None;
		}

		public virtual void doDrop(object sender, DragEventArgs e)
		{
		}

		/// <summary>
		/// Rebuilds the node's children in the tree and refreshes its own text.
		/// </summary>
		public void NotifyDataChanged()
		{
			if (DataChanged != null)
				DataChanged(this, EventArgs.Empty);
			onNameChanged();
		}

		private void onNameChanged()
		{
			if (NameChanged != null)
				NameChanged(this, EventArgs.Empty);
		}

		protected void NotifyStateChanged()
		{
			if (StateChanged != null)
				StateChanged(this, EventArgs.Empty);
		}
	}
}
