/*
 * Runs the main window of an installer-project editor. A tree of content nodes sits on the left
 * and the editor for the selected node sits on the right. Each tree node's Tag holds a
 * treeNodeBinding that applies content events to the node. Events raised off the UI thread only
 * set a shared static flag, and a later createTreeRoot rebuilds the whole tree. Menus for a node
 * are built by reflection from methods marked with ActionAttribute. New, open and close pass
 * through mayClose so unsaved changes can be saved first.
 */
namespace Viewer 
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Reflection;
	using System.IO;
	using Viewer.Data;
	using Installer;
	using Viewer.Wizard;
	using MagicLibrary.Forms.Controls;
	
	/// <summary>
	/// Main form for EvsaNexInstaller tool.
	/// </summary>
	public class MasterForm : System.Windows.Forms.Form
	{
		#region Member Variables
		private System.Windows.Forms.TreeView contentTree;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel editorPanel;
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem miFileExit;
		private System.Windows.Forms.MenuItem miUndo;
		private System.Windows.Forms.MenuItem miRedo;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem miSaveAll;
		private System.Windows.Forms.FolderBrowserDialog browseFolder;
		private System.Windows.Forms.ToolTip myToolTip;
		private System.Windows.Forms.MenuItem miOpen;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.MainMenu dummyMenu;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.MenuItem menuItem10;
		private System.Windows.Forms.MenuItem menuItem11;
		private System.Windows.Forms.MenuItem menuItem12;
		private System.Windows.Forms.MenuItem menuItem13;
		private System.Windows.Forms.MenuItem menuItem14;
		private System.Windows.Forms.MenuItem menuItem15;
		private System.Windows.Forms.MenuItem menuItem16;
		/// <summary>
		/// Context menu of the tree. Its items are rebuilt for mouseDownNode on every popup, on
		/// every mouse press and on every selection.
		/// </summary>
		private System.Windows.Forms.ContextMenu contentTreeMenu;
		private System.Windows.Forms.MenuItem miShowErrorLog;
		private System.Windows.Forms.MenuItem miSaveAs;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		private System.Windows.Forms.MenuItem miNew;
		private System.Windows.Forms.MenuItem miCompile;
		private System.Windows.Forms.MenuItem miCompileXml;
		private System.Windows.Forms.MenuItem menuItem18;
		private System.Windows.Forms.MenuItem menuItem17;
		private System.Windows.Forms.MenuItem miSetLocDB;
		private System.Windows.Forms.MenuItem miNewWizard;
		private System.Windows.Forms.MenuItem menuItem20;
		private System.Windows.Forms.MenuItem miAbout;
		private System.Windows.Forms.MenuItem menuItem21;
		private System.Windows.Forms.MenuItem miCompileSplasher;
		/// <summary>
		/// Submenu whose items are regenerated from MyRegistry.LastFiles each time the File menu
		/// opens.
		/// </summary>
		private System.Windows.Forms.MenuItem miRecentProjects;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem miCreatePatch;
		private System.Windows.Forms.MenuItem menuItem22;
		/// <summary>
		/// Arguments handed to the constructor. MasterForm_Load opens the first one as a project
		/// when it names an existing file.
		/// </summary>
		private string[] CommandLineArgs;
		
		/// <summary>
		/// Prompt shown by mayClose when the root reports unsaved changes.
		/// </summary>
		private static string UNSAVED_DATA_MESSAGE = "Save changes?";
		/// <summary>
		/// Format used for load failures: {0} receives the file name and {1} the exception message.
		/// </summary>
		private static string LOADERROR_MESSAGE = "Error loading {0}.\n\n{1}";
		
		public static MasterForm Instance = null;
		/// <summary>
		/// Root content node of the open project. It is null until newInstaller or load assigns it,
		/// and createTreeRoot does nothing while it is null.
		/// </summary>
		private ContentNode rootNode = null;
		/// <summary>
		/// Selection saved when a drag enters the tree. DragLeave restores it after doDrag has
		/// moved the selection onto possible drop targets.
		/// </summary>
		private TreeNode lastSelectedNode = null;
		/// <summary>
		/// Node under the last mouse press or the last selection, or null when the press hit empty
		/// space. The context menu, click, load and item-drag handlers act on it.
		/// </summary>
		private TreeNode mouseDownNode = null;
		/// <summary>
		/// Shared across threads and guarded by locking the MasterForm type. It is set when a
		/// content event arrives off the UI thread and cleared at the end of createTreeRoot.
		/// </summary>
		private static bool treeInvalid = false;
		/// <summary>
		/// Node whose editor is currently shown. Application_Idle compares it by reference with
		/// selectedEditor and rebuilds the editor when the two differ.
		/// </summary>
		private ContentNode currentEditor = null;
		private ContentNode selectedEditor = null;
		#endregion
		#region Initializtion
		/// <summary>
		/// Subscribes to status and idle events and registers the form with InstallerRoot.
		/// Command-line arguments are only stored here; MasterForm_Load acts on them.
		/// </summary>
		public MasterForm(string[] args)
		{
			InitializeComponent();
			StatusMessage.Changed += new EventHandler(StatusMessage_Changed);
			Application.Idle +=new EventHandler(Application_Idle);
			InstallerRoot.MasterForm = this;
			
			this.CommandLineArgs = args;

		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MasterForm));
			this.contentTree = new System.Windows.Forms.TreeView();
			this.contentTreeMenu = new System.Windows.Forms.ContextMenu();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.editorPanel = new System.Windows.Forms.Panel();
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.miUndo = new System.Windows.Forms.MenuItem();
			this.miRedo = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.miNew = new System.Windows.Forms.MenuItem();
			this.miNewWizard = new System.Windows.Forms.MenuItem();
			this.menuItem20 = new System.Windows.Forms.MenuItem();
			this.miOpen = new System.Windows.Forms.MenuItem();
			this.miSaveAll = new System.Windows.Forms.MenuItem();
			this.miSaveAs = new System.Windows.Forms.MenuItem();
			this.menuItem18 = new System.Windows.Forms.MenuItem();
			this.miCompile = new System.Windows.Forms.MenuItem();
			this.miCompileXml = new System.Windows.Forms.MenuItem();
			this.miCompileSplasher = new System.Windows.Forms.MenuItem();
			this.menuItem22 = new System.Windows.Forms.MenuItem();
			this.miCreatePatch = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.miRecentProjects = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.miFileExit = new System.Windows.Forms.MenuItem();
			this.menuItem17 = new System.Windows.Forms.MenuItem();
			this.miSetLocDB = new System.Windows.Forms.MenuItem();
			this.miShowErrorLog = new System.Windows.Forms.MenuItem();
			this.menuItem21 = new System.Windows.Forms.MenuItem();
			this.miAbout = new System.Windows.Forms.MenuItem();
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.browseFolder = new System.Windows.Forms.FolderBrowserDialog();
			this.myToolTip = new System.Windows.Forms.ToolTip(this.components);
			this.dummyMenu = new System.Windows.Forms.MainMenu();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.menuItem10 = new System.Windows.Forms.MenuItem();
			this.menuItem11 = new System.Windows.Forms.MenuItem();
			this.menuItem12 = new System.Windows.Forms.MenuItem();
			this.menuItem13 = new System.Windows.Forms.MenuItem();
			this.menuItem14 = new System.Windows.Forms.MenuItem();
			this.menuItem15 = new System.Windows.Forms.MenuItem();
			this.menuItem16 = new System.Windows.Forms.MenuItem();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.SuspendLayout();
			// 
			// contentTree
			// 
			this.contentTree.AllowDrop = true;
			this.contentTree.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.contentTree.ContextMenu = this.contentTreeMenu;
			this.contentTree.Dock = System.Windows.Forms.DockStyle.Left;
			this.contentTree.FullRowSelect = true;
			this.contentTree.HideSelection = false;
			this.contentTree.HotTracking = true;
			this.contentTree.ImageList = this.imageList1;
			this.contentTree.ItemHeight = 18;
			this.contentTree.Location = new System.Drawing.Point(0, 0);
			this.contentTree.Name = "contentTree";
			this.contentTree.ShowRootLines = false;
			this.contentTree.Size = new System.Drawing.Size(256, 381);
			this.contentTree.Sorted = true;
			this.contentTree.TabIndex = 0;
			this.contentTree.KeyDown += new System.Windows.Forms.KeyEventHandler(this.contentTree_KeyDown);
			this.contentTree.MouseDown += new System.Windows.Forms.MouseEventHandler(this.contentTree_MouseDown);
			this.contentTree.Click += new System.EventHandler(this.contentTree_Click);
			this.contentTree.DragOver += new System.Windows.Forms.DragEventHandler(this.contentTree_DragOver);
			this.contentTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.contentTree_AfterSelect);
			this.contentTree.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.contentTree_BeforeSelect);
			this.contentTree.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.contentTree_AfterLabelEdit);
			this.contentTree.QueryContinueDrag += new System.Windows.Forms.QueryContinueDragEventHandler(this.contentTree_QueryContinueDrag);
			this.contentTree.DragEnter += new System.Windows.Forms.DragEventHandler(this.contentTree_DragEnter);
			this.contentTree.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.contentTree_ItemDrag);
			this.contentTree.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.contentTree_BeforeLabelEdit);
			this.contentTree.DragLeave += new System.EventHandler(this.contentTree_DragLeave);
			this.contentTree.DragDrop += new System.Windows.Forms.DragEventHandler(this.contentTree_DragDrop);
			this.contentTree.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(this.contentTree_GiveFeedback);
			// 
			// contentTreeMenu
			// 
			this.contentTreeMenu.Popup += new System.EventHandler(this.contentTreeMenu_Popup);
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(256, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 381);
			this.splitter1.TabIndex = 1;
			this.splitter1.TabStop = false;
			// 
			// editorPanel
			// 
			this.editorPanel.BackColor = System.Drawing.Color.Transparent;
			this.editorPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.editorPanel.Location = new System.Drawing.Point(259, 0);
			this.editorPanel.Name = "editorPanel";
			this.editorPanel.Size = new System.Drawing.Size(389, 381);
			this.editorPanel.TabIndex = 2;
			this.myToolTip.SetToolTip(this.editorPanel, "Shows the component editor, if any. ");
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuItem1,
																					 this.menuItem17});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.miUndo,
																					  this.miRedo,
																					  this.menuItem4,
																					  this.miNew,
																					  this.miNewWizard,
																					  this.menuItem20,
																					  this.miOpen,
																					  this.miSaveAll,
																					  this.miSaveAs,
																					  this.menuItem18,
																					  this.miCompile,
																					  this.miCompileXml,
																					  this.miCompileSplasher,
																					  this.menuItem22,
																					  this.miCreatePatch,
																					  this.menuItem3,
																					  this.miRecentProjects,
																					  this.menuItem7,
																					  this.miFileExit});
			this.menuItem1.Text = "&File";
			this.menuItem1.Popup += new System.EventHandler(this.menuItem1_Popup);
			// 
			// miUndo
			// 
			this.miUndo.Enabled = false;
			this.miUndo.Index = 0;
			this.miUndo.Shortcut = System.Windows.Forms.Shortcut.CtrlZ;
			this.miUndo.Text = "&Undo";
			this.miUndo.Click += new System.EventHandler(this.miUndo_Click);
			// 
			// miRedo
			// 
			this.miRedo.Enabled = false;
			this.miRedo.Index = 1;
			this.miRedo.Shortcut = System.Windows.Forms.Shortcut.CtrlY;
			this.miRedo.Text = "&Redo";
			this.miRedo.Click += new System.EventHandler(this.miRedo_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 2;
			this.menuItem4.Text = "-";
			// 
			// miNew
			// 
			this.miNew.Index = 3;
			this.miNew.Text = "&New Project (Empty)";
			this.miNew.Click += new System.EventHandler(this.miNew_Click);
			// 
			// miNewWizard
			// 
			this.miNewWizard.Index = 4;
			this.miNewWizard.Text = "New Project (&Wizard)";
			this.miNewWizard.Click += new System.EventHandler(this.miNewWizard_Click);
			// 
			// menuItem20
			// 
			this.menuItem20.Index = 5;
			this.menuItem20.Text = "-";
			// 
			// miOpen
			// 
			this.miOpen.Index = 6;
			this.miOpen.Text = "&Open";
			this.miOpen.Click += new System.EventHandler(this.miOpen_Click);
			// 
			// miSaveAll
			// 
			this.miSaveAll.Index = 7;
			this.miSaveAll.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
			this.miSaveAll.Text = "&Save";
			this.miSaveAll.Click += new System.EventHandler(this.miSaveAll_Click);
			// 
			// miSaveAs
			// 
			this.miSaveAs.Index = 8;
			this.miSaveAs.Text = "Save &as";
			this.miSaveAs.Click += new System.EventHandler(this.miSaveAs_Click);
			// 
			// menuItem18
			// 
			this.menuItem18.Index = 9;
			this.menuItem18.Text = "-";
			// 
			// miCompile
			// 
			this.miCompile.Index = 10;
			this.miCompile.Text = "&Compile";
			this.miCompile.Click += new System.EventHandler(this.miCompile_Click);
			// 
			// miCompileXml
			// 
			this.miCompileXml.Index = 11;
			this.miCompileXml.Text = "Compile to &Xml";
			this.miCompileXml.Click += new System.EventHandler(this.miCompileXml_Click);
			// 
			// miCompileSplasher
			// 
			this.miCompileSplasher.Index = 12;
			this.miCompileSplasher.Text = "C&ompile Splasher";
			this.miCompileSplasher.Click += new System.EventHandler(this.miCompileSplasher_Click);
			// 
			// menuItem22
			// 
			this.menuItem22.Index = 13;
			this.menuItem22.Text = "-";
			// 
			// miCreatePatch
			// 
			this.miCreatePatch.Index = 14;
			this.miCreatePatch.Text = "Create &Patch...";
			this.miCreatePatch.Click += new System.EventHandler(this.miCreatePatch_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 15;
			this.menuItem3.Text = "-";
			// 
			// miRecentProjects
			// 
			this.miRecentProjects.Index = 16;
			this.miRecentProjects.Text = "&Recent Projects";
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 17;
			this.menuItem7.Text = "-";
			// 
			// miFileExit
			// 
			this.miFileExit.Index = 18;
			this.miFileExit.Text = "&Exit";
			this.miFileExit.Click += new System.EventHandler(this.miFileExit_Click);
			// 
			// menuItem17
			// 
			this.menuItem17.Index = 1;
			this.menuItem17.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.miSetLocDB,
																					   this.miShowErrorLog,
																					   this.menuItem21,
																					   this.miAbout});
			this.menuItem17.Text = "&Options";
			// 
			// miSetLocDB
			// 
			this.miSetLocDB.Index = 0;
			this.miSetLocDB.Text = "&Select localization database...";
			this.miSetLocDB.Click += new System.EventHandler(this.miSetLocDB_Click);
			// 
			// miShowErrorLog
			// 
			this.miShowErrorLog.Index = 1;
			this.miShowErrorLog.Text = "Show &error log...";
			this.miShowErrorLog.Click += new System.EventHandler(this.miShowErrorLog_Click);
			// 
			// menuItem21
			// 
			this.menuItem21.Index = 2;
			this.menuItem21.Text = "-";
			// 
			// miAbout
			// 
			this.miAbout.Index = 3;
			this.miAbout.Text = "&About...";
			this.miAbout.Click += new System.EventHandler(this.miAbout_Click);
			// 
			// statusBar
			// 
			this.statusBar.Location = new System.Drawing.Point(0, 381);
			this.statusBar.Name = "statusBar";
			this.statusBar.Size = new System.Drawing.Size(648, 22);
			this.statusBar.TabIndex = 3;
			this.statusBar.Text = "statusBar";
			this.myToolTip.SetToolTip(this.statusBar, "Shows the current editor task.");
			this.statusBar.DoubleClick += new System.EventHandler(this.statusBar_DoubleClick);
			// 
			// dummyMenu
			// 
			this.dummyMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem2});
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 0;
			this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem5,
																					  this.menuItem6,
																					  this.menuItem8,
																					  this.menuItem9,
																					  this.menuItem10,
																					  this.menuItem11,
																					  this.menuItem12,
																					  this.menuItem13,
																					  this.menuItem14,
																					  this.menuItem15,
																					  this.menuItem16});
			this.menuItem2.Text = "&File";
			// 
			// menuItem5
			// 
			this.menuItem5.Enabled = false;
			this.menuItem5.Index = 0;
			this.menuItem5.Shortcut = System.Windows.Forms.Shortcut.CtrlZ;
			this.menuItem5.Text = "&Undo";
			// 
			// menuItem6
			// 
			this.menuItem6.Enabled = false;
			this.menuItem6.Index = 1;
			this.menuItem6.Shortcut = System.Windows.Forms.Shortcut.CtrlY;
			this.menuItem6.Text = "&Redo";
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 2;
			this.menuItem8.Text = "-";
			// 
			// menuItem9
			// 
			this.menuItem9.Index = 3;
			this.menuItem9.Text = "&Open Project...";
			// 
			// menuItem10
			// 
			this.menuItem10.Index = 4;
			this.menuItem10.Text = "&Load all";
			// 
			// menuItem11
			// 
			this.menuItem11.Index = 5;
			this.menuItem11.Text = "&Save all";
			// 
			// menuItem12
			// 
			this.menuItem12.Index = 6;
			this.menuItem12.Text = "-";
			// 
			// menuItem13
			// 
			this.menuItem13.Index = 7;
			this.menuItem13.Text = "&XBOX Configuration...";
			// 
			// menuItem14
			// 
			this.menuItem14.Index = 8;
			this.menuItem14.Text = "Submit issue...";
			// 
			// menuItem15
			// 
			this.menuItem15.Index = 9;
			this.menuItem15.Text = "-";
			// 
			// menuItem16
			// 
			this.menuItem16.Index = 10;
			this.menuItem16.Text = "&Exit";
			// 
			// openFileDialog
			// 
			this.openFileDialog.DefaultExt = "jwdi";
			this.openFileDialog.Filter = "Installer files (*.jwdi)|*.jwdi|All files (*.*)|*.*";
			this.openFileDialog.Title = "Open";
			// 
			// saveFileDialog
			// 
			this.saveFileDialog.DefaultExt = "jwdi";
			this.saveFileDialog.Filter = "Installer files (*.jwdi)|*.jwdi|All files (*.*)|*.*";
			this.saveFileDialog.Title = "Save Project";
			// 
			// MasterForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(648, 403);
			this.Controls.Add(this.editorPanel);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.contentTree);
			this.Controls.Add(this.statusBar);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu;
			this.Name = "MasterForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "EvsaNex Installer";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MasterForm_Closing);
			this.Load += new System.EventHandler(this.MasterForm_Load);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion
		#region Static interface
		/// <summary>
		/// Returns the ContentNode bound to a tree node through the treeNodeBinding in its Tag, or
		/// null for a null node.
		/// </summary>
		private static ContentNode GetNodeFromTree(TreeNode node)
		{
			if (node == null)
				return null;
			return ((treeNodeBinding)node.Tag).ContentNode;
		}
		/// <summary>
		/// Read under the same type lock as the setters, so a flag set on a worker thread is seen
		/// by the UI thread.
		/// </summary>
		public static bool IsTreeInvalid
		{
			get 
			{ 
				lock (typeof(MasterForm))
				{
					return treeInvalid;
				}
			}
		}
		public static void MarkTreeInvalid()
		{
			lock (typeof(MasterForm))
			{
				treeInvalid = true;
			}
		}
		public static void MarkTreeValid()
		{
			lock (typeof(MasterForm))
			{
				treeInvalid = false;
			}
		}

		/// <summary>
		/// Unsubscribes this node's binding from its content events, then does the same for the
		/// whole subtree. After this, content nodes no longer update discarded tree nodes.
		/// </summary>
		private static void ClearNode(TreeNode node)
		{
			((treeNodeBinding)node.Tag).Dispose();
			ClearSubtree(node.Nodes);
		}
		/// <summary>
		/// Visits every descendant before emptying the collection, so no binding below this level
		/// stays subscribed.
		/// </summary>
		private static void ClearSubtree(TreeNodeCollection tnc)
		{
			foreach (TreeNode t in tnc)
			{
				ClearNode(t);
			}
			tnc.Clear();
		}
		#endregion
		#region Tree

		/// <summary>
		/// Rebuilds the whole tree from rootNode and expands the root. It then removes the editor
		/// controls and every menu from index 2 onward, keeping File and Options at indexes 0 and
		/// 1. Last, it clears the invalid flag.
		/// </summary>
		private void createTreeRoot()
		{
			if (rootNode == null)
				return;
			StatusMessage.PushMessage("Updating tree...");
			TreeNode rootTreeNode = new TreeNode(rootNode.DisplayName);
			rootTreeNode.Tag = new treeNodeBinding(rootTreeNode, rootNode);
			
			contentTree.BeginUpdate();
			// Old nodes are unbound before they are replaced; otherwise their bindings would keep
			// reacting to content events.
			ClearSubtree(contentTree.Nodes);
			contentTree.Nodes.Add(rootTreeNode);

			rebuildChildren(rootTreeNode);
			rootTreeNode.Expand();
			contentTree.EndUpdate();
			if (editorPanel.HasChildren)
			{
				// The controls are copied into an ArrayList first because disposing a control
				// removes it from the parent's Controls collection being enumerated.
				foreach (Control c in new ArrayList(editorPanel.Controls))
					c.Dispose();
				editorPanel.Controls.Clear();
			}
			// Menus past the first two were added by contentTree_AfterSelect for the previous
			// selection.
			while (mainMenu.MenuItems.Count > 2)
				mainMenu.MenuItems.RemoveAt(2);
			StatusMessage.PopMessage();
			MarkTreeValid();
		}

		/// <summary>
		/// Replaces the project with a fresh InstallerRoot, but only after mayClose allows it.
		/// InstallerRoot.Instance is set before init runs and before the wizard edits the root. The
		/// undo history is cleared because earlier actions refer to the old project.
		/// </summary>
		private void newInstaller(bool wizard)
		{
			if (mayClose())
			{
				InstallerRoot.Instance = new InstallerRoot();
				rootNode = InstallerRoot.Instance;
				InstallerRoot.Instance.init();
				if (wizard)
				{
					WizardForm wf = new WizardForm(InstallerRoot.Instance);
					wf.ShowDialog(this);
				}
				createTreeRoot();
				// Selecting the root raises AfterSelect, which schedules the root's editor and
				// builds its menus.
				if (this.contentTree.Nodes.Count > 0)
					this.contentTree.SelectedNode= this.contentTree.Nodes[0];
				EditContext.History.Clear();
			}
		}
#endregion
	#region Form Events
		private void MasterForm_Load(object sender, System.EventArgs e)
		{
			// Append the version number of this tool, to distingish files from different
			// versions
			Version v = System.Reflection.Assembly.GetEntryAssembly().GetName(false).Version;
			this.Text += " [" + v.ToString() + "]";
			
			EditContext.History.Changed += new EventHandler(History_Changed);
			// We may want to load a file, given as command line argument
			if (CommandLineArgs != null && CommandLineArgs.Length > 0 && File.Exists(CommandLineArgs[0]))
			{
				// A fresh empty project is created before loading, so a load that fails still
				// leaves a root to edit.
				newInstaller(false);
				load(Path.GetFullPath(CommandLineArgs[0]));
			}
			else
			{
				// Ask for wizard
				StartScreen ss = new StartScreen((InstallerRoot)rootNode);
				DialogResult dr = ss.ShowDialog(this);
				// Yes starts the wizard, and Cancel starts an empty project. No starts an empty
				// project and then shows the open dialog, so cancelling that dialog still leaves
				// something to edit. Abort closes the form.
				switch (dr)
				{
					case DialogResult.Yes:
						newInstaller(true);
						break;
					case DialogResult.Cancel:
						newInstaller(false);
						break;
					case DialogResult.No:
						newInstaller(false);
						this.miOpen_Click(sender, e);
						break;
					case DialogResult.Abort:
						// Closed once Load has returned: Mono fails on a form closed while it loads.
						this.BeginInvoke(new MethodInvoker(this.Close));
						break;
				}
			}
		}

		/// <summary>
		/// Sets the node's icon: image 0 when the content has no state, or the ObjectState's Icon.
		/// Any other INodeState leaves the images unchanged.
		/// </summary>
		private static void setupState(TreeNode node)
		{
			ContentNode cn = GetNodeFromTree(node);
			INodeState ns = cn.State;
			if (ns == null)
			{
				node.ImageIndex = 0;
				node.SelectedImageIndex = 0;
			}
			else if (ns is ObjectState)
			{
				node.ImageIndex = (ns as ObjectState).Icon;
				node.SelectedImageIndex = (ns as ObjectState).Icon;
			}
		}

		/// <summary>
		/// Recursively refreshes a tree node from its content node. It sets the icon, draws
		/// IncludeNode content in gray, then unbinds and discards all child tree nodes and
		/// recreates them with fresh bindings. Content with null Children ends up with no child
		/// tree nodes.
		/// </summary>
		private static void rebuildChildren(TreeNode node)
		{
			setupState(node);
			ContentNode cn = GetNodeFromTree(node);
			if (cn is IncludeNode)
				node.ForeColor = Color.Gray;
			else node.ForeColor = Color.Black;

			ClearSubtree(node.Nodes);
			if (cn.Children == null)
				return;
			foreach (ContentNode c in cn.Children)
			{
				TreeNode newTreeNode = new TreeNode(c.DisplayName);
				newTreeNode.Tag = new treeNodeBinding(newTreeNode, c);
				node.Nodes.Add(newTreeNode);
				rebuildChildren(newTreeNode);
			}
		}

		/// <summary>
		/// ShowEdit fills a new panel while it is still hidden and only 1 by 1 pixel. The new panel
		/// then takes the old panel's bounds and dock, and the old panel is hidden, emptied and
		/// disposed. The new panel becomes editorPanel for the next swap.
		/// </summary>
		private void recreateEditor(ContentNode selected)
		{
			StatusMessage.PushMessage("Creating editor...");
			Panel panel = new Panel();
			panel.Bounds = new Rectangle(0, 0, 1, 1);
			panel.Visible = false;
			if (editorPanel.HasChildren)
			{
				// make sure that MasterForms.selectForEdit is called with null.
				// also a good policy for deleting controls...
				foreach (Control ctrl in new ArrayList(editorPanel.Controls))
				{
					if (ctrl != null)
						ctrl.Dispose();
				}
				editorPanel.Controls.Clear();
			}

			selected.ShowEdit(panel);
			this.Controls.Add(panel);
			// Placing the new panel right after editorPanel in the child order keeps its docking
			// relative to the tree, splitter and status bar the same as the old panel's.
			this.Controls.SetChildIndex(panel, this.Controls.GetChildIndex(editorPanel)+1);
			panel.Visible = true;
			panel.Visible = false;
			
			panel.Bounds = editorPanel.Bounds;
			panel.Dock = editorPanel.Dock;
			panel.Visible = true;
			
			editorPanel.Visible = false;
			
			if (editorPanel.HasChildren)
			{
				foreach (Control ctrl in new ArrayList(editorPanel.Controls))
				{
					if (ctrl != null)
						ctrl.Dispose();
				}
				editorPanel.Controls.Clear();
			}
			editorPanel.Dispose();
			editorPanel = panel;

			StatusMessage.PopMessage();
		}
		/// <summary>
		/// Collects every public or non-public instance method of cn's type that has an
		/// ActionAttribute. They are insertion-sorted by Group, so methods with equal Group keep
		/// reflection order. Each method becomes one MenuItem, with a separator wherever Group
		/// differs from the previous one (or from startGroup). Example: groups 1, 0, 1 with
		/// startGroup 0 sort to 0, 1, 1 and give item, separator, item, item.
		/// </summary>
		private MenuItem[] buildMenu(ContentNode cn, int startGroup)
		{
			/* Build a menu of all DisplayMenu-Actions of the ContentNode cn */
			ArrayList tempMenu = new ArrayList();
			foreach (MethodInfo m in cn.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod))
			{
				ActionAttribute a = (ActionAttribute)(Attribute.GetCustomAttribute(m, typeof(ActionAttribute), true));
				if (a != null)
				{
					int num = a.Group;
					int nextPos = -1;
					// Finds the first entry with a larger Group; inserting before it places the
					// new method after all entries of equal or smaller Group.
					for (int i = 0; i < tempMenu.Count; i++)
					{
						MethodInfo m2 = (MethodInfo)tempMenu[i];
						ActionAttribute a2 = (ActionAttribute)(Attribute.GetCustomAttribute(m2, typeof(ActionAttribute), true));
						if (a2.Group > num)
						{
							nextPos = i;
							break;
						}
					}
					if (nextPos == -1)
						tempMenu.Add(m);
					else tempMenu.Insert(nextPos, m);
				}
			}
			ArrayList menu = new ArrayList();
			int cGroup = startGroup;
			foreach (MethodInfo m in tempMenu)
			{
				ActionAttribute a = (ActionAttribute)(Attribute.GetCustomAttribute(m, typeof(ActionAttribute), true));
				if (a.Group != cGroup)
				{
					menu.Add(new MenuItem("-"));
					cGroup = a.Group;
				}
				menuBinding mb = new menuBinding(this, cn, m);
				MenuItem item = new MenuItem(a.ActionName, new EventHandler(mb.onClick), a.Shortcut);
				// State names a bool field, property or method of the node, and its value enables
				// the item. Any failure in the lookup or in the cast to bool disables the item.
				if (a.State != null)
				{
					try
					{
						item.Enabled = (bool)m.DeclaringType.InvokeMember(a.State, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod | BindingFlags.GetField | BindingFlags.GetProperty, null, cn, null);
					}
					catch (Exception)
					{
						item.Enabled = false;
					}
				}
				menu.Add(item);
			}
			return (MenuItem[]) menu.ToArray(typeof(MenuItem));
		}
		/// <summary>
		/// Ties one menu item to one action method and target node. It asks for confirmation when
		/// QueryUser is set, and invokes the method with no arguments. If a background change
		/// marked the tree invalid, it then rebuilds the whole tree.
		/// </summary>
		private class menuBinding
		{
			
			private ContentNode target;
			private MethodInfo method;
			private MasterForm form;

			public menuBinding(MasterForm form, ContentNode target, MethodInfo method)
			{
				this.target = target;
				this.method = method;
				this.form = form;
			}

			public void onClick(object sender, EventArgs e)
			{
				ActionAttribute a = (ActionAttribute)(Attribute.GetCustomAttribute(method, typeof(ActionAttribute), true));
				if (a.QueryUser)
				{
					DialogResult d = ConfirmDialog.Show("Really execute " + a.ActionName +
						"?\n\nThe action may take some time to complete.", "Lengthy operation", a.ActionName);
					if (d == DialogResult.Cancel)
						return;
				}
				try 
				{
					method.Invoke(target, null);
				}
				catch (TargetInvocationException toe)
				{
					// Report error to developers
					EditContext.ErrorLog.WriteLine(toe.InnerException.ToString());
					AppMain.SendErrorReport(toe);
				}
				if (MasterForm.IsTreeInvalid)
					form.createTreeRoot();
			}
		}
		/// <summary>
		/// Stored in each TreeNode's Tag. It applies the content node's DataChanged, NameChanged
		/// and StateChanged events to that tree node on the UI thread. Off that thread, it only
		/// marks the tree invalid. Dispose can unsubscribe with new delegates because delegates to
		/// the same method on the same instance compare equal.
		/// </summary>
		private class treeNodeBinding : IDisposable 
		{
			TreeNode node;
			ContentNode contentNode;
			
			public ContentNode ContentNode
			{
				get { return contentNode; }
			}
			
			public treeNodeBinding(TreeNode node, ContentNode contentNode)
			{
				this.node = node;
				this.contentNode = contentNode;
				contentNode.DataChanged += new EventHandler(contentNode_DataChanged);
				contentNode.NameChanged += new EventHandler(contentNode_NameChanged);
				contentNode.StateChanged += new EventHandler(contentNode_StateChanged);
			}
			public void Dispose()
			{
				contentNode.DataChanged -= new EventHandler(contentNode_DataChanged);
				contentNode.NameChanged-= new EventHandler(contentNode_NameChanged);
				contentNode.StateChanged -= new EventHandler(contentNode_StateChanged);
			}
			private void contentNode_DataChanged(object sender, EventArgs e)
			{
				// InvokeRequired is true when the event is raised on a thread other than the one
				// that created the tree view.
				if (!node.TreeView.InvokeRequired)
				{
					StatusMessage.PushMessage("Updating tree...");
					node.TreeView.BeginUpdate();
					rebuildChildren(node);
					node.TreeView.EndUpdate();
					StatusMessage.PopMessage();
				}
				else
					MasterForm.MarkTreeInvalid();
				
			}
			private void contentNode_NameChanged(object sender, EventArgs e)
			{
				if (!node.TreeView.InvokeRequired)
					node.Text = contentNode.DisplayName;
				else MasterForm.MarkTreeInvalid();
			}
			private void contentNode_StateChanged(object sender, EventArgs e)
			{
				if (!node.TreeView.InvokeRequired)
					setupState(node);
				else MasterForm.MarkTreeInvalid();
			}
		}
		#endregion
		#region Tree/Editor Events
		/// <summary>
		/// Records the content node for the next idle editor rebuild, then rebuilds the node menus.
		/// Walking from the selected node up to the root, each content type with a
		/// DisplayMenuAttribute inserts a menu at index 2, unless its text equals the menu added
		/// just before. Example: a "Component" node under a "Project" node yields File, Options,
		/// Project, Component.
		/// </summary>
		private void contentTree_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			ContentNode cn = GetNodeFromTree(e.Node);
			
			selectForEdit(cn);

			#region Rebuild menu
			// Remember old menu
			MainMenu tempMenu = mainMenu.CloneMenu();
			// Make old menu available for deletion instead of the main menu
			this.Menu = tempMenu;
			while (mainMenu.MenuItems.Count > 2)
				mainMenu.MenuItems.RemoveAt(2);
			TreeNode tempNode = e.Node;
			string lastDispMenu = "";
			while (tempNode != null)
			{
				cn = GetNodeFromTree(tempNode);
				tempNode = tempNode.Parent;
				DisplayMenuAttribute dma = (DisplayMenuAttribute)(Attribute.GetCustomAttribute(cn.GetType(), typeof(DisplayMenuAttribute), false));
				// if menu entry found and has different text than parent
				if (dma != null && dma.Text != lastDispMenu)
				{
					MenuItem[] ma = this.buildMenu(cn, 0);
					mainMenu.MenuItems.Add(2, new MenuItem(dma.Text, ma));
					lastDispMenu = dma.Text;
				}
			}
			// Detached first: Mono lays out the items of a main menu again only when it is attached anew.
			this.Menu = null;
			this.Menu = mainMenu;
			// The clone is disposed only after mainMenu is attached again, so the form has a menu
			// attached throughout the rebuild.
			tempMenu.Dispose();
			#endregion Rebuild menu
			#region Rebuild right context menu
			// Making the selected node the context-menu target keeps the context menu in step with
			// keyboard and programmatic selection too.
			mouseDownNode = e.Node;
			contentTreeMenu_Popup(sender, null);
			#endregion Rebuild right context menu
		}

		/// <summary>
		/// Label editing is refused for content nodes that do not allow renaming.
		/// </summary>
		private void contentTree_BeforeLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
		{
			ContentNode cn = GetNodeFromTree(e.Node);
			if (!cn.AllowNameEdit)
			{
				e.CancelEdit = true;
			}
		}
		/// <summary>
		/// Undoable rename. Perform remembers the current name before it sets the new one, and
		/// Unperform restores that name. The description given to the base reads, for example,
		/// "Rename Setup to Main".
		/// </summary>
		private class labelEditAction : NodeAction
		{
			string name;
			string oldName = null;
			public labelEditAction(ContentNode node, string newName) : 
				base(node, "Rename " + node.Name +  " to " + newName, true)
			{
				this.name = newName;
			}
			public override void Perform()
			{
				base.Perform();
				oldName = this.Node.Name;
				this.Node.Name = this.name;
			}
			public override void Unperform()
			{
				base.Unperform();
				this.Node.Name = this.oldName;
				this.oldName = null;
			}
		}
		/// <summary>
		/// The tree's own edit is always cancelled. A valid rename goes through the history as a
		/// labelEditAction, so it can be undone. e.Label is null when the user changed nothing. In
		/// that case, on cancel, or when renaming is not allowed, the text goes back to
		/// DisplayName. LabelEdit is switched off again so that only F2 starts an edit.
		/// </summary>
		private void contentTree_AfterLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
		{
			bool doit = true;
			if (e.CancelEdit || e.Label == null)
				doit = false;
			ContentNode cn = GetNodeFromTree(e.Node);
			e.CancelEdit = true;
			if (!cn.AllowNameEdit)
				doit = false;

			if (doit)
				EditContext.History.Execute(new labelEditAction(cn, e.Label) );
			else
				e.Node.Text = cn.DisplayName;

			contentTree.LabelEdit = false;
		}

		private void contentTree_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.F2)
			{
				// rename
				ContentNode cn = GetNodeFromTree(contentTree.SelectedNode);
				if (cn != null && cn.AllowNameEdit)
				{
					// While editing, the raw Name is shown instead of DisplayName, so the user
					// edits the value that labelEditAction sets.
					contentTree.SelectedNode.Text = cn.Name;
					contentTree.LabelEdit = true;
					contentTree.SelectedNode.BeginEdit();
				}
			}
		}

		private void contentTree_BeforeSelect(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
		}
		#endregion		
		#region Menu Events
		private void miFileExit_Click(object sender, System.EventArgs e)
		{
			this.Close();		
		}

		private void miUndo_Click(object sender, System.EventArgs e)
		{
			EditContext.History.Undo();		
		}

		private void miRedo_Click(object sender, System.EventArgs e)
		{
			EditContext.History.Redo();
		}

		/// <summary>
		/// Enables Undo and Redo from the history and appends the string form of the next undo or
		/// redo action to the item text.
		/// </summary>
		private void History_Changed(object sender, EventArgs e)
		{
			miUndo.Enabled = EditContext.History.CanUndo;
			miRedo.Enabled = EditContext.History.CanRedo;
			miUndo.Text = "Undo";
			if (EditContext.History.UndoAction != null)
				miUndo.Text += " " + EditContext.History.UndoAction;
			miRedo.Text = "Redo";
			if (EditContext.History.RedoAction != null)
				miRedo.Text += " " + EditContext.History.RedoAction;
		}

		private void miXBOXConfig_Click(object sender, System.EventArgs e)
		{
		}
		#endregion
		#region Compile/Save/Load
		/// <summary>
		/// The root lists nodes with pending changes through QueryUnload, and with none the method
		/// returns false at once. It returns true only when the dialog is cancelled, which callers
		/// treat as a stop. Yes saves through Save(false), and No continues without saving.
		/// </summary>
		private bool doSaveAllChanged()
		{
			if (rootNode == null)
				return false;
			NodeCollection nc = new NodeCollection(true);
			rootNode.QueryUnload(nc);
			
			if (nc.Count == 0)
				return false;
			SaveDialog sd = new SaveDialog(nc);
			switch (sd.ShowDialog(this))
			{
				case DialogResult.Cancel:
					return true;
				case DialogResult.Yes:
					rootNode.Save(false);
					break;
				case DialogResult.No:
					break;
			}
			return false;

		}
		/// <summary>
		/// Saves first, asking for a file name if the project has none. Compiling runs only when
		/// that save was not cancelled and the root is an InstallerRoot.
		/// </summary>
		private void compile(bool toXml)
		{
			if (save(false))
			{
				InstallerRoot ir = rootNode as InstallerRoot;
				if (ir != null)
					ir.Compile(toXml);
			}
		}
		private void compileSplasher()
		{
			if (save(false))
			{
				InstallerRoot ir = rootNode as InstallerRoot;
				if (ir != null)
					ir.CompileSplasher();
			}
		}

		/// <summary>
		/// Rebuilds the Recent Projects submenu with one item per path, and an empty list disables
		/// the submenu. Each item's text is the path that loadRecent_Click opens.
		/// </summary>
		public void FillLastFiles(string[] files)
		{
			this.miRecentProjects.Enabled = (files.Length > 0);

			this.miRecentProjects.MenuItems.Clear();
			foreach (string s in files)
				miRecentProjects.MenuItems.Add(new MenuItem(s, new EventHandler(this.loadRecent_Click)));
		}

		/// <summary>
		/// For an InstallerRoot, shows the save dialog when the project has no file name or
		/// forceDialog is set. The dialog starts in the project's SaveDirectory if that exists,
		/// otherwise in the user's documents folder. The result is false only when that dialog is
		/// cancelled; any other root type counts as saved.
		/// </summary>
		private bool save(bool forceDialog)
		{
			InstallerRoot ir = rootNode as InstallerRoot;
			if (ir != null)
			{
				if (ir.FileName == null || forceDialog)
				{
					string savePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
					if ((ir.SaveDirectory != null) && Directory.Exists(ir.SaveDirectory))
						this.saveFileDialog.InitialDirectory = ir.SaveDirectory;
					else
						this.saveFileDialog.InitialDirectory = savePath;
					
					if (this.saveFileDialog.ShowDialog(this) == DialogResult.OK)
						ir.FileName = this.saveFileDialog.FileName;
					else return false;
				}
				ir.Save(true);
			}
			return true;
		}
		/// <summary>
		/// Returns true when nothing changed or the user answers No, and false on Cancel. On Yes it
		/// returns the result of save, so a cancelled save dialog also keeps the current project
		/// open.
		/// </summary>
		private bool mayClose()
		{
			if ((rootNode != null)&&(rootNode.ContainsAnyChanges()))
			{
				DialogResult dr = MessageBox.Show(UNSAVED_DATA_MESSAGE, this.Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
				switch (dr)
				{
					case DialogResult.Cancel:
						return false;
					case DialogResult.Yes:
						return save(false);
					case DialogResult.No:
						return true;
				}
			}
			return true;
		}

		private void MasterForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			e.Cancel = ! mayClose();
		}

		private void miSaveAll_Click(object sender, System.EventArgs e)
		{
			save(false);
		}

		private void miOpenProject_Click(object sender, System.EventArgs e)
		{
			// Start search in current directory
			string srcFolder = Environment.CurrentDirectory;
			browseFolder.SelectedPath = srcFolder;
			if (this.browseFolder.ShowDialog(this) == DialogResult.OK)
			{
				if (doSaveAllChanged()) // cancelled
					return;
				rootNode = null;

				createTreeRoot();
			}
		}

		/// <summary>
		/// On success, the loaded root becomes rootNode, the tree is rebuilt with the root
		/// selected, the history is cleared and InstallerRoot.Instance is updated. If loadFromFile
		/// throws, the previous project stays and a message such as "Error loading C:\a.jwdi." is
		/// shown, followed by a blank line and the exception text.
		/// </summary>
		private void load(string fileName)
		{
			try
			{
				InstallerRoot ir = InstallerRoot.loadFromFile(fileName);
				rootNode = ir;
				createTreeRoot();
				if (this.contentTree.Nodes.Count > 0)
					this.contentTree.SelectedNode= this.contentTree.Nodes[0];
				EditContext.History.Clear();
				InstallerRoot.Instance = ir;
			}
			catch (Exception e)
			{
				string message = string.Format(LOADERROR_MESSAGE, fileName, e.Message);
				MessageBox.Show(this, message, this.Text, 
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void miOpen_Click(object sender, System.EventArgs e)
		{
			InstallerRoot ir = (InstallerRoot)rootNode;

			string loadPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			if ((ir != null) && (ir.SaveDirectory != null) && Directory.Exists(ir.SaveDirectory))
				loadPath = ir.SaveDirectory;
			this.openFileDialog.InitialDirectory = loadPath;

			// mayClose is asked only after a file was chosen, so cancelling the open dialog never
			// prompts for saving.
			if (this.openFileDialog.ShowDialog(this) == DialogResult.OK)
			{
				if (mayClose())
				{
					string fileName = this.openFileDialog.FileName;
					load(fileName);
				}
			}
		}

		#endregion
		#region Event Handling from Other parts
		private void StatusMessage_Changed(object sender, EventArgs e)
		{
			// The error text overrides both the current message and "Ready" whenever
			// StatusMessage.Error is set.
			statusBar.Text = (StatusMessage.Message != null) ? StatusMessage.Message : "Ready";
			if (StatusMessage.Error)
				statusBar.Text = "Errors! View error log!";
		}
		#endregion
		private void miSubmitIssue_Click(object sender, System.EventArgs e)
		{
			SubmitIssue si = new SubmitIssue();
			si.ShowDialog();
		}

		/// <summary>
		/// Forwards a click to the content node under the last mouse press; a click on empty space
		/// does nothing.
		/// </summary>
		private void contentTree_Click(object sender, System.EventArgs e)
		{
			if (mouseDownNode != null)
			{
				ContentNode cn = GetNodeFromTree(mouseDownNode);
				cn.Click();
			}
		}

		private void miLoad_Click(object sender, System.EventArgs e)
		{
			if (mouseDownNode == null)
				return;
			ContentNode cn = GetNodeFromTree(mouseDownNode);
			// The node under the last press is loaded only when it reports that it should be.
			if (cn.ShouldLoad)
			{
				cn.Load(false);
			}
		}

		private void contentTree_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// GetNodeAt returns null on empty space, which leaves the context menu empty.
			mouseDownNode = contentTree.GetNodeAt(e.X, e.Y);
			contentTreeMenu_Popup(sender, null);
		}

		/// <summary>
		/// Rebuilt from mouseDownNode each time. The menu stays empty when no node is targeted or
		/// the node's type has no DisplayMenuAttribute. Otherwise it holds the buildMenu actions,
		/// as the main menu does.
		/// </summary>
		private void contentTreeMenu_Popup(object sender, System.EventArgs e)
		{	
			// Rebuild here for mouse position independency
			contentTreeMenu.MenuItems.Clear();
			foreach (MenuItem m in contentTreeMenu.MenuItems)
				m.Enabled = (mouseDownNode != null);
			if (mouseDownNode == null)
				return;

			ContentNode cn = GetNodeFromTree(mouseDownNode);
			
			// No menu for this type of ContentNode
			if (Attribute.GetCustomAttribute(cn.GetType(), typeof(DisplayMenuAttribute), false) == null)
				return;

			MenuItem[] mna = this.buildMenu(cn, 0);
			foreach (MenuItem mi in mna)
				contentTreeMenu.MenuItems.Add(mi);
		}

		private void miShowErrorLog_Click(object sender, System.EventArgs e)
		{
			ViewErrorLog f = new ViewErrorLog();
			f.ShowDialog();
		}

		/// <summary>
		/// Only records the choice, and the editor is swapped on the next idle pass. Several
		/// selection changes before that pass build only the last editor.
		/// </summary>
		private void selectForEdit(ContentNode cn)
		{
			selectedEditor = cn;
		}
		private void Application_Idle(object sender, EventArgs e)
		{
			if (currentEditor != selectedEditor)
			{
				currentEditor = selectedEditor;
				recreateEditor(selectedEditor);
			}
		}

		private void statusBar_DoubleClick(object sender, System.EventArgs e)
		{
			miShowErrorLog_Click(sender, e);
		}

		private void contentTree_DragDrop(object sender, DragEventArgs e)
		{
			ContentNode cn = doDrag(sender, e);
			if (cn != null)
				cn.doDrop(sender, e);
		}

		/// <summary>
		/// Maps the drag's screen point to a tree node and asks its content node which effect it
		/// accepts. On any effect other than None, it selects that node as feedback and returns it
		/// as the drop target. Otherwise it sets None and returns null. DragEnter, DragOver and
		/// DragDrop all use it, so they agree on the target.
		/// </summary>
		private ContentNode doDrag(object sender, DragEventArgs e)
		{
			Point p = new Point(e.X, e.Y);
			Point pt = this.contentTree.PointToClient(p);
			TreeNode nt = this.contentTree.GetNodeAt(pt);
			if (nt != null)
			{
				treeNodeBinding tnb = nt.Tag as treeNodeBinding;
				if (tnb != null)
				{
					e.Effect = tnb.ContentNode.mayDrop(sender, e);
					if (e.Effect != DragDropEffects.None)
					{
						this.contentTree.SelectedNode = nt;
						return tnb.ContentNode;
					}
				}
				else e.Effect = DragDropEffects.None;
			}
			else e.Effect = DragDropEffects.None;
			return null;
		}

		private void contentTree_DragEnter(object sender, DragEventArgs e)
		{
			// Saved before doDrag starts moving the selection, so DragLeave can restore it.
			this.lastSelectedNode = this.contentTree.SelectedNode;
			doDrag(sender, e);
		}

		private void contentTree_DragOver(object sender, DragEventArgs e)
		{
			doDrag(sender, e);
		}

		private void contentTree_DragLeave(object sender, EventArgs e)
		{
			// Only a drag that leaves restores the selection; after a drop, the drop target stays
			// selected.
			if (lastSelectedNode != null)
			{
				this.contentTree.SelectedNode = lastSelectedNode;
				this.lastSelectedNode = null;
			}
		}

		private void miSaveAs_Click(object sender, System.EventArgs e)
		{
			save(true);
		}

		private void miNew_Click(object sender, System.EventArgs e)
		{
			newInstaller(false);
		}
		
		private void contentTree_QueryContinueDrag(object sender, System.Windows.Forms.QueryContinueDragEventArgs e)
		{
		}

		private void contentTree_GiveFeedback(object sender, System.Windows.Forms.GiveFeedbackEventArgs e)
		{
		}

		/// <summary>
		/// Starts a drag with the content node itself as the data, allowing the effects mayDrag
		/// reports. None means the node cannot be dragged. The node comes from mouseDownNode, not
		/// from e.Item.
		/// </summary>
		private void contentTree_ItemDrag(object sender, ItemDragEventArgs e)
		{
			if (mouseDownNode != null)
			{
				treeNodeBinding tnb = mouseDownNode.Tag as treeNodeBinding;
				if (tnb != null)
				{
					DragDropEffects dde = tnb.ContentNode.mayDrag(sender, e);
					if (dde != DragDropEffects.None)
						this.DoDragDrop(tnb.ContentNode, dde);
				}
			}
		}
		private void miCompile_Click(object sender, System.EventArgs e)
		{
			compile(false);
		}

		private void miCompileXml_Click(object sender, System.EventArgs e)
		{
			// Compile to Xml uses the same save-then-compile path with toXml set.
			compile(true);
		}

        /// <summary>
        /// Starts from the stored database path, if any. A confirmed choice is stored in MyRegistry
        /// as a full path, and the root is then notified that its data changed.
        /// </summary>
        private void miSetLocDB_Click(object sender, System.EventArgs e)
        {
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.AddExtension = true;
			ofd.CheckFileExists = true;
			ofd.CheckPathExists = true;
			ofd.DefaultExt = "locdb";
			ofd.Filter = "Localization Databases|*.locdb|All Files|*.*";
			if (MyRegistry.LocalizationDB != null)
			{
				ofd.InitialDirectory = Path.GetDirectoryName(MyRegistry.LocalizationDB);
				ofd.FileName = Path.GetFileName(MyRegistry.LocalizationDB);
			}
			ofd.Multiselect = false;
			ofd.RestoreDirectory = true;
			ofd.Title = "Select localization database...";
			ofd.ValidateNames = true;
			
			DialogResult dr = ofd.ShowDialog();

			if (dr == DialogResult.OK)
			{
				MyRegistry.LocalizationDB = Path.GetFullPath(ofd.FileName);
				InstallerRoot ir = rootNode as InstallerRoot;
				if (ir != null)
					ir.NotifyDataChanged();
			}
        }

		private void miNewWizard_Click(object sender, System.EventArgs e)
		{
			newInstaller(true);
		}

		private void miAbout_Click(object sender, System.EventArgs e)
		{
			AboutBox ab = new AboutBox(System.Reflection.Assembly.GetEntryAssembly().GetName(false).Version);
			ab.ShowDialog(this);
		}

		private void miCompileSplasher_Click(object sender, System.EventArgs e)
		{
			compileSplasher();
		}

		private void menuItem1_Popup(object sender, System.EventArgs e)
		{
			// The recent list is read from MyRegistry again each time the File menu opens, so it
			// reflects the latest loads.
			FillLastFiles(MyRegistry.LastFiles);
		}

		private void loadRecent_Click(object sender, System.EventArgs e)
		{
			if (sender is MenuItem && mayClose())
			{
				// The item text is the file path itself, as written by FillLastFiles.
				string fileName = (sender as MenuItem).Text;
				load(fileName);
			}
		}

		/// <summary>
		/// The patch wizard receives the current root project.
		/// </summary>
		private void miCreatePatch_Click(object sender, System.EventArgs e)
		{
			Viewer.Wizard.CreatePatchWizard cpw = new Viewer.Wizard.CreatePatchWizard(
				(InstallerRoot)rootNode);

			cpw.ShowDialog();
		}
		
	}
}
