/*
 * Lets the user pick ActiveX controls registered on the machine and add them to, or remove them
 * from, the toolbox. Initialize finds the toolbox service, builds the form, and reads the
 * black-list setting. It then scans the CLSID registry keys into AxItems keyed by GUID string and
 * marks the ones the toolbox already holds before filling the list. Checking or unchecking a row
 * sets HasToBeAdded or HasToBeRemoved on its AxItem. The OK handler turns those flags into new
 * toolbox items and deletions, and CloseDialog passes them to the toolbox service and saves it. A
 * column click with Ctrl+Shift+Alt held shows the black-listed controls or a GUID column.
 */
using System;
using System.Drawing;
using System.Collections;

using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using System.Resources;

using Microsoft.Win32;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Common.Utils;

using Siemens.Welrator.Hmi.Utah.Common.UI.Controls;


namespace Siemens.Welrator.Hmi.Utah.Library
{
	/// <summary>
	/// Dialog for choosing the ActiveX controls that are added to or removed from the toolbox.
	/// </summary>
	public class ToolboxConfigDialog : Siemens.Welrator.Hmi.Utah.Common.UI.Controls.UTAHForm
	{
		private Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Button buttonCancel;
		private Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Button buttonOK;

		private Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Panel panelContent;
		private Siemens.Welrator.Hmi.Utah.Common.UI.Controls.ListView listViewItems;
		private Siemens.Welrator.Hmi.Utah.Common.UI.Controls.GroupPanel groupPanel;
		private Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Label labelVersion;
		private Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Label labelVersionText;
		private Siemens.Welrator.Hmi.Utah.Common.UI.Controls.PictureBox pictureBoxIcon;
		private Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Label labelLanguage;
		private Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Label labelLanguageText;
		/// <summary>
		/// All scanned controls, keyed by Guid.ToString() text (lowercase, hyphenated, no braces)
		/// with AxItem values; list view tags and toolbox GUID lookups use this same text.
		/// </summary>
		private Hashtable _hashtableItems;
		/// <summary>
		/// Null until OK is clicked, then replaced by a new empty table; GetOCXFiles and
		/// GetAddedItems read it, expecting file-name keys with ArrayLists of Guid as values.
		/// </summary>
		private Hashtable _hashtableAddedItems;
		/// <summary>
		/// Black-list GUID strings read from the OCX_BlackList files, each with the value "true";
		/// only the keys are used.
		/// </summary>
		private Hashtable _hashtableUndesiredItems;
		private Hashtable _hashtableUnusuableItems;
		/// <summary>
		/// Set when items are deleted or imported; CloseDialog saves the toolbox configuration only
		/// when it is true.
		/// </summary>
		private bool _isModified;
		/// <summary>
		/// Cursor saved when the scan starts; it is put back after the scan and again in
		/// CloseDialog.
		/// </summary>
		private System.Windows.Forms.Cursor _restoreCursor;
		/// <summary>
		/// When true, the control dump is written whatever the Toolbox_DumpControls app setting
		/// says.
		/// </summary>
		private bool _dumpControls;

		/// <summary>
		/// Win32 calls used by GetBitmap to load a toolbox bitmap resource out of the control's
		/// file.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint="LoadLibraryEx", SetLastError=true, CharSet=CharSet.Auto)] private static extern System.IntPtr LoadLibraryEx(string lpLibFileName, System.IntPtr hFile, int dwFlags);
		[DllImport("kernel32.dll", EntryPoint="FreeLibrary", SetLastError=true, CharSet=CharSet.Auto )] private static extern int FreeLibrary(System.IntPtr hLibModule);
		[DllImport("user32.dll", EntryPoint="LoadBitmap", SetLastError=true, CharSet=CharSet.Auto )] private static extern System.IntPtr LoadBitmap(System.IntPtr hInstance, System.IntPtr resID);
		[DllImport("gdi32.dll", EntryPoint="DeleteObject", SetLastError=true, CharSet=CharSet.Auto )] private static extern int DeleteObject(System.IntPtr hObject);


		private System.Windows.Forms.ColumnHeader columnName;
		private System.Windows.Forms.ColumnHeader columnPath;
		private System.Windows.Forms.ColumnHeader columnLibrary;
		private System.Windows.Forms.ColumnHeader columnGUID;

		private System.ComponentModel.Container components;

		/// <summary>
		/// Win32 LoadLibraryEx flag that maps the module as a data file, so its resources can be
		/// read without running its code.
		/// </summary>
		private const int LOAD_LIBRARY_AS_DATAFILE = 2;
		/// <summary>
		/// Tag for rows that show black-listed controls. Such rows keep the GUID only in their
		/// fourth sub item, and their check state cannot change.
		/// </summary>
		private const string BLACKLISTTAG = "blacklisttag";

		/// <summary>
		/// Tested as a set of flags, so a value that combines FilterUndesired and FilterUnusuable
		/// applies both lists, and None skips reading and filtering. The Toolbox_UseOCXBlackList
		/// app setting can replace this value.
		/// </summary>
		private BlackListUse _blackListUse = BlackListUse.FilterUndesired;

		/// <summary>
		/// Filled by the OK handler: existing toolbox items to delete, and new items that
		/// CloseDialog hands to the toolbox service and then clears.
		/// </summary>
		private ArrayList _arrayListRemoveItems = new ArrayList( 20 );
		private ArrayList _arrayListImportedItems = new ArrayList( 10 );

		/// <summary>
		/// Sort state for column clicks: clicking the same column again flips the direction.
		/// </summary>
		private int _SortedColumn = 0;
		private bool _SortAscending = true;

		private IToolboxDataItemCreator _itemCreator;
		private ToolboxService _toolboxService;
		private IContext _context;

		/// <summary>
		/// Replaced with localized text by Localize; shown when an item's Version or Language is
		/// the literal "Unknown".
		/// </summary>
		string unknownString = "Unknown";

		/// <summary>
		/// All the work, including the registry scan, runs synchronously in Initialize while the
		/// dialog is being constructed.
		/// </summary>
		public ToolboxConfigDialog( IToolboxDataItemCreator itemCreator, bool dumpControls )
		{
			_itemCreator = itemCreator;
			_dumpControls = dumpControls;
			Initialize();

		}

		public ToolboxConfigDialog( IToolboxDataItemCreator itemCreator ) : this( itemCreator, false )
		{
		}

		private void Initialize()
		{
			_hashtableItems = new Hashtable( 400 );
			_hashtableUndesiredItems = new Hashtable( 180 );
			_hashtableUnusuableItems = new Hashtable( 30 );

			// Services are looked up only outside design mode; an unsited dialog counts as
			// running.
			if ( Site == null )
			{
				GetServices();
			}
			else
			{
				if ( !Site.DesignMode )
				{
					GetServices();
				}
			}
			// The controls must exist before Localize sets their texts and before FillListView
			// adds rows.
			InitializeComponent();
			Localize();

			// Has to be set via App settings for complex controls with user controls.
			// Complex controls with user controls are repeatedly draged onto the working area when a control dialog re-appears.
			String blackListEntry = System.Configuration.ConfigurationManager.AppSettings.Get("Toolbox_UseOCXBlackList");
			// The setting is parsed as an integer and cast to BlackListUse; a non-numeric value
			// raises FormatException and leaves the FilterUndesired default.
			if ( blackListEntry != null && blackListEntry != String.Empty )
			{
				try 
				{
					_blackListUse = (BlackListUse) int.Parse( blackListEntry );
				}
				catch ( System.FormatException )
				{
				}
			}
			// The scan must finish before the toolbox lookup below, which finds items through
			// _hashtableItems.
			ScanForControlsEx();

            // Set the check status of those items that are already in the toolbox
            System.Collections.ArrayList al = this._toolboxService.GetAxToolboxDataItems();
            // A toolbox item is matched to a scanned control by GUID text. A match marks the
            // AxItem as already present and keeps the toolbox item, so the OK handler can delete
            // it later. Toolbox items whose GUID was not found in the scan are ignored.
            if( al.Count>0 )
            {
                AxItem axItem; 
                foreach(AxToolboxDataItem item in al)
                {
                    if( this._hashtableItems.ContainsKey( item.GUID.ToString() ) )
                    {
                        axItem = this._hashtableItems[item.GUID.ToString()] as AxItem;
                        if( axItem!=null )
                        {
                            axItem.AlreadyInToolbox = true;
                            axItem.AxToolboxItem = item;
                        }
                    }
                }
            }
			// Filled after the toolbox flags are set so the checkboxes show the current toolbox
			// state; selecting the first row fills the details panel through SelectedIndexChanged.
			FillListView();
			this.listViewItems.Items[0].Selected = true;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
                if(components != null)
                {
                    components.Dispose();
                }
				base.Dispose( disposing );
			}
		}

		/// <summary>
		/// Returns the key set of _hashtableAddedItems as an array, or null when OK has not been
		/// clicked yet.
		/// </summary>
		public string[] GetOCXFiles()
		{
			if ( _hashtableAddedItems != null )
			{
				string[] files = new String[ _hashtableAddedItems.Keys.Count ];
				_hashtableAddedItems.Keys.CopyTo( files, 0 );
				return files;
			}
			
			return null;
		}

		/// <summary>
		/// Returns null when OK has not run or the file name is not a key, and also when the stored
		/// value is not an ArrayList; otherwise returns the list copied into a Guid array.
		/// </summary>
		public Guid[] GetAddedItems( string keyOCXFileName )
		{
			if ( _hashtableAddedItems != null && _hashtableAddedItems.ContainsKey( keyOCXFileName ) )
			{
				ArrayList list = _hashtableAddedItems[keyOCXFileName] as ArrayList;
				Guid[] guids = null;

				if ( list != null )
				{
					guids = new Guid[ list.Count ];
					list.CopyTo( guids, 0 );
				}

				return guids;
			}
			
			return null;
		}

		/// <summary>
		/// With Ctrl+Shift+Alt held, column 0 toggles the black-listed rows and columns 1 and 2
		/// toggle the GUID column. Any other click sorts. For example, clicking Name twice sorts
		/// ascending, then descending.
		/// </summary>
		private void listViewItems_ColumnClick( object sender, System.Windows.Forms.ColumnClickEventArgs e )
		{
			if ( SpecialHandlingRequired() )
			{
				if ( e.Column == 0 )
				{
					SwitchBlackListEntries();
					return;
				}
				else
				{
					if ( e.Column < 3 )
					{
						SwitchColumn();
						return;
					}
				}
			}
			
			if ( e.Column == _SortedColumn )
			{
				// Reverse the current sort direction for this column.
				_SortAscending = !_SortAscending;
			}
			else
			{
				// Set the column number that is to be sorted; default to ascending.
				_SortAscending = true;
			}

			listViewItems.ListViewItemSorter = new ListViewItemComparer( e.Column, _SortAscending );
			_SortedColumn = e.Column;
		}

		private void listViewItems_SelectedIndexChanged( object sender, System.EventArgs e )
		{
			OnSelectedItemChanged();
		}

		/// <summary>
		/// Runs before the check state changes, and the value left in e.NewValue decides the
		/// result. If a control already in the toolbox is unchecked and then checked again, both
		/// flags end up false, so OK neither adds nor deletes it.
		/// </summary>
		private void listViewItems_ItemCheck( object sender, System.Windows.Forms.ItemCheckEventArgs e )
		{
			string tag = listViewItems.Items[e.Index].Tag as string;
			if ( tag == BLACKLISTTAG )
			{
				e.NewValue = e.CurrentValue;
				return;
			}

			// The tag is the GUID key into _hashtableItems. The two flags tell the OK handler
			// whether this control is to be added or removed; one already in the toolbox is never
			// added again.
			if ( tag != String.Empty && _hashtableItems != null && _hashtableItems.ContainsKey( tag ) )
			{
				AxItem item = _hashtableItems[ tag ] as AxItem;
				if ( e.CurrentValue == CheckState.Unchecked )
				{
					item.HasToBeAdded = !item.AlreadyInToolbox;
					item.HasToBeRemoved = false;
					e.NewValue = CheckState.Checked;
				}
				else
				{
					item.HasToBeAdded = false;
					item.HasToBeRemoved = true;
					e.NewValue = CheckState.Unchecked;
				}
			}
		}

		/// <summary>
		/// Shows the selected control's name, language, version and icon in the group panel below
		/// the list.
		/// </summary>
		private void OnSelectedItemChanged()
		{
			if ( listViewItems.SelectedItems.Count > 0 )
			{
				System.Windows.Forms.ListViewItem listViewItem = listViewItems.SelectedItems[0];

				if ( listViewItem != null )
				{
					string guidItem = listViewItem.Tag as string;
					
					if ( !guidItem.Equals(String.Empty) )
					{
						if ( guidItem == BLACKLISTTAG )
						{
							// Black-list rows carry BLACKLISTTAG instead of the GUID, so the GUID
							// is read from the fourth sub item that FillListView and
							// SwitchBlackListEntries write.
							guidItem = listViewItem.SubItems[3].Text;
						}

						if ( _hashtableItems != null && _hashtableItems.Count > 0 )
						{
							object item = _hashtableItems[ guidItem ];

							AxItem mctItem = item as AxItem;
							if ( mctItem != null )
							{
								groupPanel.Title = mctItem.DisplayName;

								if (mctItem.Language == "Unknown")
									labelLanguageText.Text = unknownString;
								else
									labelLanguageText.Text = mctItem.Language;
								if (mctItem.Version == "Unknown")
									labelVersionText.Text = unknownString;
								else
									labelVersionText.Text = mctItem.Version;

								// When no bitmap can be loaded the picture box is left as it was.
								Bitmap bmp = GetBitmap( mctItem );
								if ( bmp != null )
								{
									SetIcon( bmp );
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// An icon is tried only when the scan found a ToolboxBitmap32 entry; without one, the
		/// resource ID stays -1. The file is mapped as data and the bitmap is loaded by its integer
		/// resource ID. It is copied into a managed Bitmap, and the library is freed in finally.
		/// </summary>
		private Bitmap GetBitmap( AxItem item )
		{
			Bitmap bmp = null;

			if ( item.IconPath != null && item.IconResourceID != -1 )
			{
				System.IntPtr intLib = System.IntPtr.Zero;

				try
				{
					intLib = LoadLibraryEx( item.IconPath, System.IntPtr.Zero, LOAD_LIBRARY_AS_DATAFILE );
					if ( intLib != System.IntPtr.Zero )
					{
						// The integer ID is passed in the pointer slot, which is the
						// integer-resource form LoadBitmap accepts.
						System.IntPtr iconResID = (System.IntPtr) item.IconResourceID;
						System.IntPtr handle = LoadBitmap( intLib, iconResID );
						bmp = Bitmap.FromHbitmap( handle );
						// FromHbitmap copies the bitmap, so the loaded handle is released here.
						DeleteObject( handle );
					}
				}
				catch (System.OutOfMemoryException)
				{
					// Out-of-memory and stack-overflow errors are rethrown; any other failure just
					// leaves bmp null so the control shows no icon.
					throw;
				}
				catch (System.StackOverflowException)
				{
					throw;
				}
				catch (System.Exception )
				{
					// ignore other exceptions
				}
				finally
				{
					FreeLibrary( intLib );
				}
			}

			return bmp;
		}

		/// <summary>
		/// The picture box owns the bitmap it shows: the previous image is disposed before the new
		/// one is set, and assignment errors are logged as warnings.
		/// </summary>
		private void SetIcon( Bitmap bmp )
		{
			if ( this.pictureBoxIcon.Image != null )
			{
				this.pictureBoxIcon.Image.Dispose();
			}
			try
			{
				this.pictureBoxIcon.Image = bmp;
			}
			catch ( System.Runtime.InteropServices.ExternalException externalException)
			{
				ToolboxConstants.LogMessageWarning( "Exception in ToolboxConfigDialog.SetIcon", this, externalException );
			}
			catch (System.Exception exception1)
			{
				ToolboxConstants.LogMessageWarning( "Exception int ToolboxConfigDialog.SetIcon", this, exception1 );
			}
		}

		/// <summary>
		/// Fills the list view
		/// </summary>
		private void FillListView()
		{
			// Adds one row per control that is not black-listed: name, OCX file, library, then the
			// GUID. The GUID sub item only shows once SwitchColumn adds the fourth column. The Tag
			// links the row back to _hashtableItems.
			if ( this.listViewItems != null && _hashtableItems.Count > 0 )
			{
				listViewItems.SuspendLayout();

				System.Windows.Forms.ListViewItem listViewItem;

				// In the 'black' list no AxItems with 'HasToBeAdded = true' may appear!
				foreach ( object item in _hashtableItems.Values )
				{
					AxItem mctItem = item as AxItem;

					if ( !mctItem.InBlackList )
					{
						listViewItem = listViewItems.Items.Add( mctItem.DisplayName );
						listViewItem.SubItems.Add( mctItem.OCXFileName );
						listViewItem.SubItems.Add( mctItem.LibraryName );
						listViewItem.SubItems.Add( mctItem.Guid.ToString() );
                        // Check the items already in the toolbox
                        listViewItem.Checked = mctItem.AlreadyInToolbox;
                        listViewItem.Tag = mctItem.Guid.ToString();
					}
				}

				listViewItems.ResumeLayout( true );
			}
		}

		private void ScanForControlsEx()
		{
			// Reads black lists, scans the registry, marks black-listed items, then may dump, with
			// a wait cursor shown the whole time.
			_restoreCursor = System.Windows.Forms.Cursor.Current;
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

			if ( _blackListUse != BlackListUse.None )
			{
				// The lists are read before the scan because FilterBlackList, run after the scan,
				// needs them.
				ReadBlackLists();
			}

			Microsoft.Win32.RegistryKey rootKey = Microsoft.Win32.Registry.ClassesRoot;
			Microsoft.Win32.RegistryKey cLSIDKey = rootKey.OpenSubKey( "CLSID" );
			string[] subKeys = cLSIDKey.GetSubKeyNames();

			Guid guid;
			string s = null;

			foreach ( string key in subKeys )
			{
				// If there is a Control key exists that means it is an ActiveX control
				Microsoft.Win32.RegistryKey controlKey = cLSIDKey.OpenSubKey( key + @"\Control" );
				if ( controlKey != null )
				{
					Microsoft.Win32.RegistryKey keyInProcServer32 = cLSIDKey.OpenSubKey( key + @"\InprocServer32" );
					if ( keyInProcServer32 != null )
					{
						// We have found an activeX control
						// Get the controls name
						string dispName = string.Empty;
						// Default values for a control whose registry entry lacks some subkeys: an
						// empty ProgID, library and icon path, resource ID -1 and version
						// "Unknown".
						string ocxKey = keyInProcServer32.GetValue( null ) as string;
						string progID = string.Empty;
						string iconPath = string.Empty;
						int resourceID = -1;
						string version = "Unknown";
						string libName = string.Empty;

						Microsoft.Win32.RegistryKey classKey = cLSIDKey.OpenSubKey( key );
						if ( classKey != null )
						{
							dispName = classKey.GetValue( null ) as string;
							classKey.Close();
						}

						Microsoft.Win32.RegistryKey progIDKey = cLSIDKey.OpenSubKey( key + @"\ProgID" );
						if ( progIDKey != null )
						{
							progID = progIDKey.GetValue( null ) as string;

							if ( progID != null )
							{
								// Keeps the middle part of a dotted ProgID: "Lib.Control.1" gives
								// "Control", and a ProgID without dots is kept whole.
								string[] words = progID.Split('.');

								if ( words.Length > 1 )
									progID = words[1];       
								else
									progID = words[0];
							}
							progIDKey.Close();
						}

						Microsoft.Win32.RegistryKey bitmapKey = cLSIDKey.OpenSubKey( key + @"\ToolboxBitmap32" );
						if ( bitmapKey != null )
						{
							string iconEntry = bitmapKey.GetValue(null) as string;

							if ( iconEntry != null && iconEntry != String.Empty )
							{
								// The entry has the form "path,id" and is split at the last comma:
								// "C:\x\ctl.ocx,3" gives that path and ID 3. A trailing comma or
								// non-numeric ID gives ID 0. With no comma, or one only at the
								// start, the whole entry is the path and the ID is 0.
								int ix = iconEntry.LastIndexOf(',');

								if (ix > 0)
								{
									iconPath = iconEntry.Substring(0, ix);
									try
									{
										resourceID = Convert.ToInt32( iconEntry.Substring(ix+1) );
									}
									catch (System.FormatException)
									{
										resourceID = 0;
									}
									catch(System.ArgumentOutOfRangeException)
									{
										resourceID = 0;
									}
								}
								else
								{
									iconPath = iconEntry;
									resourceID = 0;
								}
							}

							bitmapKey.Close();
						}

						Microsoft.Win32.RegistryKey typeLibKey = cLSIDKey.OpenSubKey( key + @"\TypeLib" );
						if ( typeLibKey != null )
						{
							// The class's TypeLib value names a TypeLib subkey. The name of its
							// first version subkey becomes the version, and that subkey's default
							// value becomes the library name.
							string typeLib = typeLibKey.GetValue( null ) as string;
							if ( typeLib != String.Empty )
							{
								Microsoft.Win32.RegistryKey versionKey = rootKey.OpenSubKey( "TypeLib\\" + typeLib );
								if ( versionKey != null )
								{
									string[] verArray = versionKey.GetSubKeyNames();
									if ( verArray.Length > 0 )
									{
										version = verArray[0];
										Microsoft.Win32.RegistryKey libKey = versionKey.OpenSubKey( version );
										if ( libKey != null )
										{
											libName = libKey.GetValue( null ) as string;
											libKey.Close();
										}
									}
									versionKey.Close();
								}
							}
							typeLibKey.Close();
						}

						// Parsing the key into a Guid and back gives the same text format as every
						// other GUID lookup in this dialog. If two keys give the same text, the
						// first one is kept.
						guid = new Guid(key);
						s = guid.ToString();
						
						AxItem item = new AxItem( s, ocxKey, false );
						item.DisplayName = dispName;
						item.ProgID = progID;
						item.Version = version;
						item.LibraryName = libName;
						item.IconPath = iconPath;
						item.IconResourceID = resourceID;

						if ( !_hashtableItems.ContainsKey( s ) )
						{
							_hashtableItems.Add( s, item );
						}

						keyInProcServer32.Close();
					}
					controlKey.Close();
				}
			}

			cLSIDKey.Close();
			rootKey.Close();

			// Marks black-listed items only after every control has been collected; they stay in
			// _hashtableItems but are left out of the list.
			if ( _blackListUse != BlackListUse.None )
			{
				FilterBlackList();
			}

			// Based on App settings generate an Xml dump of all scanned OCX controls
			// We demand that the App settings entry will exists if we are currently
			// building Utah Toolkit. Hence we have a special constructor tag
			// to request the dll content anyway.
			if ( !_dumpControls )
			{
				// The app setting is compared in lower case, so "True" or "TRUE" also turns on the
				// dump.
				String appSettingDumpControls = System.Configuration.ConfigurationManager.AppSettings.Get("Toolbox_DumpControls");
				if ( appSettingDumpControls != null && appSettingDumpControls.ToLower().Equals("true") )
				{
					DumpAllControls();
				}
			} 
			else
			{
				DumpAllControls();
			}

			System.Windows.Forms.Cursor.Current = _restoreCursor;
		}

		/// <summary>
		/// Scans like ScanForControlsEx, but also accepts an InprocServer key, needs a ProgID key,
		/// keeps the full ProgID and sets the wait cursor on the form. It dumps before filtering,
		/// so the dump shows only black-list flags set earlier.
		/// </summary>
		private void ScanForControls()
		{
			if ( _blackListUse != BlackListUse.None )
			{
				ReadBlackLists();
			}

			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

			Microsoft.Win32.RegistryKey rootKey = Microsoft.Win32.Registry.ClassesRoot;
			Microsoft.Win32.RegistryKey cLSIDKey = rootKey.OpenSubKey( "CLSID" );
			string[] subKeys = cLSIDKey.GetSubKeyNames();

			Guid guid;
			string s = null;

			foreach ( string key in subKeys )
			{
				// If there is a Control key exists that means it is an ActiveX control
				Microsoft.Win32.RegistryKey key1 = cLSIDKey.OpenSubKey( key + @"\Control" );

				if ( key1 != null )
				{
					// We have found an ActiveX control
					guid = new Guid(key);
					s = guid.ToString();
					
					// Get the controls name
					key1 = cLSIDKey.OpenSubKey( key );

					string dispName = key1.GetValue( null ) as string;

					Microsoft.Win32.RegistryKey progIDKey = cLSIDKey.OpenSubKey( key + @"\ProgID" );
					if ( progIDKey != null )
					{
						string progID = progIDKey.GetValue( null ) as string;

						Microsoft.Win32.RegistryKey keyInProcServer32 = cLSIDKey.OpenSubKey( key + @"\InprocServer32" );
						if ( keyInProcServer32 == null )
							keyInProcServer32 = cLSIDKey.OpenSubKey( key + @"\InprocServer" );

						if ( keyInProcServer32 != null )
						{
							string ocxKey = keyInProcServer32.GetValue( null ) as string;

							// Add the item to our list view structure

							AxItem item = new AxItem( s, ocxKey, false );
							item.DisplayName = dispName;
						
							Microsoft.Win32.RegistryKey typeLibKey = cLSIDKey.OpenSubKey( key + @"\TypeLib" );
							if ( typeLibKey != null )
							{
								string typeLib = typeLibKey.GetValue( null ) as string;
								if ( typeLib != String.Empty )
								{
									Microsoft.Win32.RegistryKey verKey = rootKey.OpenSubKey( "\\TypeLib\\" + typeLib );
									if ( verKey != null )
									{
										string[] verArray = verKey.GetSubKeyNames();
										if ( verArray.Length > 0 )
										{
											item.Version = verArray[0];

											Microsoft.Win32.RegistryKey libKey = verKey.OpenSubKey( verArray[0] );
											if ( libKey != null )
											{
												item.LibraryName = libKey.GetValue( null ) as string;
											}
										}
									}
								}
							}

							Microsoft.Win32.RegistryKey iconKey = cLSIDKey.OpenSubKey( key + @"\ToolboxBitmap32" );

							if ( item != null )
							{
								item.ProgID = progID;
								if ( iconKey != null )
								{
									string iconEntry = iconKey.GetValue( null ) as string;

									if ( iconEntry != null && iconEntry != String.Empty )
									{
										int ix = iconEntry.LastIndexOf(',');

										if (ix > 0)
										{
											item.IconPath = iconEntry.Substring(0, ix);
											item.IconResourceID = Convert.ToInt32( iconEntry.Substring(ix+1) );
										}
										else
										{
											item.IconPath = iconEntry;
											item.IconResourceID = 0;
										}
									}
								}
							}

							if ( !_hashtableItems.ContainsKey( s ) )
							{
								_hashtableItems.Add( s, item );
							}
						}
					}
				}
			}

			String appSettingDumpControls = System.Configuration.ConfigurationManager.AppSettings.Get("Toolbox_DumpControls");
			if ( appSettingDumpControls != null && appSettingDumpControls.ToLower().Equals("true") )
			{
				DumpAllControls();
			}
			if ( _blackListUse != BlackListUse.None )
			{
				FilterBlackList();
			}

			this.Cursor = System.Windows.Forms.Cursors.Default;
		}

		/// <summary>
		/// Returns the configured subdirectory with a trailing backslash. It returns an empty
		/// string when there is no context or no IConfiguration service.
		/// </summary>
		private string GetPath ( string subDirectory )
		{
			string sPath = string.Empty;
			if ( _context != null )
			{
				IConfiguration iConfiguration = _context.GetService(typeof(IConfiguration)) as IConfiguration;
				if ( iConfiguration != null )
				{
					sPath = iConfiguration.GetSubdirectory(subDirectory) + @"\" ;
				}
			}
			return sPath;
		}

		/// <summary>
		/// Builds a ControlDump document. Comments with the time, the control count, the
		/// black-listed count and the undesired-list size come first, followed by an Items element
		/// holding each AxItem's XML. The file is written only when the read-write data directory
		/// exists, under a unique name derived from dumpedControls.xml.
		/// </summary>
		private void DumpAllControls()
		{
			System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
			if ( xmlDoc != null )
			{
				xmlDoc.LoadXml( "<ControlDump/>" );

				System.Xml.XmlNode xmlRoot = xmlDoc.DocumentElement;
				if ( xmlRoot != null )
				{
					int iBlackListed = 0;
					System.Xml.XmlNode items = xmlDoc.CreateElement( "Items" );
					System.Xml.XmlNode xmlItem;

					foreach ( object ob in _hashtableItems.Values )
					{
						AxItem mctItem = ob as AxItem;
						xmlItem = mctItem.GenerateXmlOutput( xmlDoc );

						if ( mctItem.InBlackList )
							iBlackListed += 1;

						if ( xmlItem != null )
							items.AppendChild( xmlItem );
					}

					System.Xml.XmlComment commNote;

					commNote = xmlDoc.CreateComment( "Dump date: " + DateTime.Now.ToString() );
					xmlRoot.AppendChild( commNote );

					commNote = xmlDoc.CreateComment( "Number of controls: " + _hashtableItems.Count.ToString() );
					xmlRoot.AppendChild( commNote );

					commNote = xmlDoc.CreateComment( "Black-listed controls: " + iBlackListed.ToString() );
					xmlRoot.AppendChild( commNote );

					commNote = xmlDoc.CreateComment( "Overall blacklist size: " + _hashtableUndesiredItems.Count.ToString() );
					xmlRoot.AppendChild( commNote );

					xmlRoot.AppendChild( items );

					string dumpPath = GetPath("CommonApplicationDataReadWrite");
					if ( FileSystemHelper.DirectoryExists(dumpPath) ) 
					{
						string fileName = dumpPath + "dumpedControls.xml";
						fileName = FileSystemHelper.GetUniqueFileName( fileName, "xml" );

						FileSystemHelper.XmlSave( xmlDoc, fileName, "DumpControls" );
					}
				}
			}
		}

		/// <summary>
		/// Lists every control that is being added or is already in the toolbox under Undesired,
		/// the same element layout AddToBlackList reads. "OCX_BlackList*" trimmed of '*' becomes
		/// the base name made unique with the config extension. It is saved under
		/// CommonApplicationDataReadWrite, while ReadBlackLists looks in SnapinSettingsPath.
		/// </summary>
		private void DumpBlackList()
		{
			System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
			if ( xmlDoc != null )
			{
				xmlDoc.LoadXml( "<BlackList><Undesired></Undesired></BlackList>" );

				System.Xml.XmlNode xmlRoot = xmlDoc.DocumentElement;
				if ( xmlRoot != null )
				{
					System.Xml.XmlNode xmlUndesired = xmlRoot.FirstChild;
					if ( xmlUndesired == null )
						return;

					foreach ( object ob in _hashtableItems.Values )
					{
						AxItem mctItem = ob as AxItem;

						if ( mctItem.HasToBeAdded || mctItem.AlreadyInToolbox )
						{
							mctItem.GenerateBlackListOutput( xmlDoc, xmlUndesired );
						}
					}

					// Save configuration info
					string fileName;

					// Any failure to reach the folder, name or save the file is swallowed, so no
					// black list is written.
					try
					{
						string path = GetPath("CommonApplicationDataReadWrite");
						if ( FileSystemHelper.DirectoryExists(path) )
						{
							fileName = path + @"OCX_BlackList*".TrimEnd( '*' );
							fileName = FileSystemHelper.GetUniqueFileName( fileName, "config" );

							FileSystemHelper.XmlSave( xmlDoc, fileName, "Dump OCX Black List" );
						}
					}
					catch
					{
						// Forget about the toolbox shortcut if we can't access a file share or
						// can't generate unique file name by other reasons.
					}
				}
			}
		}

		/// <summary>
		/// Sets InBlackList on each scanned item whose GUID text is a key of an enabled list. Keys
		/// are matched exactly and case-sensitively, so file entries must use Guid.ToString format,
		/// without braces. A failure is logged, and marks set before it stay.
		/// </summary>
		private void FilterBlackList()
		{
			string guid = string.Empty;
			
			try
			{
				// Fail safety first. For some reason it happend that the guid that initialized with
				// the PC never matched the full length of a guid - an empty string was generated.
				string sEmptyGuid = new System.Guid("{00000000-0000-0000-0000-000000000000}").ToString();
				AxItem item = null;

				if ( (_blackListUse & BlackListUse.FilterUndesired) == BlackListUse.FilterUndesired )
				{
					foreach ( object ob in _hashtableUndesiredItems.Keys )
					{
						guid = (string) ob;
						if ( guid != null && guid != sEmptyGuid )
						{
							item = _hashtableItems[guid] as AxItem;
							if ( item != null )
							{
								item.InBlackList = true;
							}
						}
					}
				}
				if ( (_blackListUse & BlackListUse.FilterUnusuable) == BlackListUse.FilterUnusuable )
				{
					foreach ( object ob in _hashtableUnusuableItems.Keys )
					{
						guid = (string) ob;
						if ( guid != null && guid != sEmptyGuid )
						{
							item = _hashtableItems[guid] as AxItem;
							if ( item != null )
							{
								item.InBlackList = true;
							}
						}
					}
				}
			}
			catch ( System.Exception exc )
			{
				ToolboxConstants.LogMessageError( "Could not filter OCX black list!", this, exc );
			}
		}

		private void ReadBlackLists()
		{
			// Merges every OCX_BlackList* file in the snap-in settings folder into the two tables;
			// a GUID found in several files is added once.
			string[] files = FileSystemHelper.DirectoryGetFiles(GetPath("SnapinSettingsPath"), "OCX_BlackList*");
			foreach (string fileName in files)
			{
				AddToBlackList(fileName);
			}
		}

		/// <summary>
		/// Reads Guid child elements of the root's Undesired and Unusable elements into the two
		/// tables, skipping empty text and duplicates. With XmlResolver null, no external resources
		/// are fetched while loading. Unreadable XML is logged and other load errors are silently
		/// ignored, so one bad file does not stop the others.
		/// </summary>
		private void AddToBlackList( string filePath )
		{
            if (!FileSystemHelper.FileExists(filePath))
            {
                return;
            }

			System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
			if ( xmlDoc != null ) 
			{
				xmlDoc.XmlResolver = null;
				try
				{
					xmlDoc.Load(filePath );
				}
				catch (System.Xml.XmlException xmlException)
				{
					ToolboxConstants.LogMessageWarning( "XML exception while reading OCX black list", this, xmlException );
					return;
				}
				catch (System.Exception)
				{
					return;
				}

				System.Xml.XmlNode root = xmlDoc.DocumentElement;

				System.Xml.XmlNode undes = root.SelectSingleNode( "Undesired" );
				if ( undes != null )
				{

					string guid = string.Empty;

					foreach ( System.Xml.XmlNode node in undes.ChildNodes )
					{
						if ( node.Name == "Guid" )
						{
							guid = node.InnerText;

							if ( guid != string.Empty && !_hashtableUndesiredItems.Contains( guid ) )
							{
                                _hashtableUndesiredItems.Add(guid, "true");
							}
						}
					}
				}

				System.Xml.XmlNode zonk = root.SelectSingleNode( "Unusable" );
				if ( zonk != null )
				{

					string guid = string.Empty;

                    foreach (System.Xml.XmlNode node in zonk.ChildNodes)
                    {
                        if (node.Name == "Guid")
                        {
                            guid = node.InnerText;

                            if (guid != string.Empty && !_hashtableUnusuableItems.Contains(guid))
                            {
                                _hashtableUnusuableItems.Add(guid, "true");
                            }
                        }
                    }
				}
			}
		}

		private void GetServices()
		{
			// Follows project context, then snap-in host, then the library snap-in, to reach the
			// toolbox service. If any step is missing, _toolboxService stays null, but a found
			// context is still kept for GetPath.
			_context = Siemens.Welrator.Hmi.Utah.Common.Utils.HmiSimplifier.GetMainProjectContext();
			if ( _context == null)
				return;

			ISnapInHost iHostSnapIn = _context.GetService(typeof(ISnapInHost)) as ISnapInHost;

			if ( iHostSnapIn == null )
				return;

            LibrarySnapIn librarySnapIn = iHostSnapIn[LibrarySnapIn.hmiType] as LibrarySnapIn;

			if ( librarySnapIn != null )
			{
				_toolboxService = librarySnapIn.ToolboxService;
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			buttonCancel = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Button();
			buttonOK = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Button();
			panelContent = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Panel();
			listViewItems = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.ListView();
			columnName = new System.Windows.Forms.ColumnHeader();
			columnPath = new System.Windows.Forms.ColumnHeader();
			columnLibrary = new System.Windows.Forms.ColumnHeader();
			columnGUID = new System.Windows.Forms.ColumnHeader();
			groupPanel = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.GroupPanel();
			labelVersion = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Label();
			labelVersionText = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Label();
			pictureBoxIcon = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.PictureBox();
			labelLanguage = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Label();
			labelLanguageText = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Label();
			panelContent.SuspendLayout();
			groupPanel.SuspendLayout();
			SuspendLayout();


			//buttonCancel
			buttonCancel.FlatStyle = FlatStyle.Flat;
			buttonCancel.DialogResult = DialogResult.Cancel;

			buttonCancel.Location = new System.Drawing.Point(464, 400);
			buttonCancel.Name = "buttonCancel";
			buttonCancel.Size = new System.Drawing.Size(88, 24);
			buttonCancel.TabIndex = 1;
			buttonCancel.Text = "Cancel";
			buttonCancel.Click += new EventHandler( buttonCancel_Click );

			//buttonOK
			buttonOK.FlatStyle = FlatStyle.Flat;

			buttonOK.Location = new System.Drawing.Point(360, 400);
			buttonOK.Name = "buttonOK";
			buttonOK.Size = new System.Drawing.Size(88, 24);
			buttonOK.TabIndex = 1;
			buttonOK.Text = "OK";
			buttonOK.Click += new EventHandler( buttonOK_Click );

			//panelContent
			panelContent.BorderStyleFlat = BorderStyle.None;
			panelContent.Controls.Add(listViewItems);
			panelContent.Controls.Add(groupPanel);
			
			panelContent.Location = new System.Drawing.Point(8, 16);
			panelContent.Name = "panelContent";
			panelContent.Size = new System.Drawing.Size(544, 376);
			panelContent.TabIndex = 2;

			//listViewItems
			listViewItems.CheckBoxes = true;

			listViewItems.Columns.AddRange(new ColumnHeader[]{
																 columnName,
																 columnPath,
																 columnLibrary} );
			listViewItems.FullRowSelect = true;
			listViewItems.Location = new System.Drawing.Point( 8, 8 );
			listViewItems.Name = "listViewItems";
			listViewItems.Size = new System.Drawing.Size( 528, 288 );
			listViewItems.Sorting = System.Windows.Forms.SortOrder.Ascending;
			listViewItems.TabIndex = 4;
			listViewItems.View = System.Windows.Forms.View.Details;
			listViewItems.SelectedIndexChanged += new EventHandler( listViewItems_SelectedIndexChanged );
			listViewItems.ColumnClick += new ColumnClickEventHandler( listViewItems_ColumnClick );
			listViewItems.ItemCheck += new ItemCheckEventHandler( listViewItems_ItemCheck );

			//columnName
			columnName.Text = "Name";
			columnName.Width = 270;

			//columnPath
			columnPath.Text = "Path";
			columnPath.Width = 250;

			//columnLibrary
			columnLibrary.Text = "Library";
			columnLibrary.Width = 200;

			//groupPanel
			groupPanel.AutoHeight = false;
			groupPanel.BorderStyleFlat = BorderStyle.None;
			groupPanel.DrawStyle = Siemens.Welrator.Hmi.Utah.Common.UI.Controls.GroupPanel.Style.Office;
			groupPanel.Controls.Add(labelVersion);
			groupPanel.Controls.Add(labelVersionText);
			groupPanel.Controls.Add(pictureBoxIcon);
			groupPanel.Controls.Add(labelLanguage);
			groupPanel.Controls.Add(labelLanguageText);
			
			groupPanel.Location = new System.Drawing.Point( 8, 304 );
			groupPanel.Name = "groupPanel";
			groupPanel.Size = new System.Drawing.Size( 528, 64 );
			groupPanel.TabIndex = 5;
			groupPanel.Title = "";
			groupPanel.TitleAlignment = Siemens.Welrator.Hmi.Utah.Common.UI.Controls.GroupPanel.Alignment.Left;
			groupPanel.TitleVisible = true;

			//labelVersion
			labelVersion.AutoSize = true;
			labelVersion.Font = Siemens.Welrator.Hmi.Utah.Text.FontGenerator.GenerateFont("Tahoma", 8.25F);
			labelVersion.Image = null;
			labelVersion.ImageAlign = ContentAlignment.MiddleCenter;
			labelVersion.ImageIndex = 0;
			labelVersion.Location = new System.Drawing.Point( 72, 16 );
			labelVersion.Name = "labelVersion";
			labelVersion.Size = new System.Drawing.Size( 80, 16 );
			labelVersion.TabIndex = 3;
			labelVersion.Text = "Version";
			labelVersion.TextAlign = ContentAlignment.MiddleRight;

			//labelVersionText
			labelVersionText.AutoSize = true;
			labelVersionText.Font = Siemens.Welrator.Hmi.Utah.Text.FontGenerator.GenerateFont("Tahoma", 8.25F);
			labelVersionText.Image = null;
			labelVersionText.ImageAlign = ContentAlignment.MiddleCenter;
			labelVersionText.ImageIndex = 0;
			labelVersionText.Location = new System.Drawing.Point(160, 16);
			labelVersionText.Name = "labelVersionText";
			labelVersionText.Size = new System.Drawing.Size(360, 16);
			labelVersionText.TabIndex = 2;
			labelVersionText.TextAlign = ContentAlignment.MiddleLeft;

			//pictureBoxIcon
			pictureBoxIcon.BackColor = SystemColors.Control;
			pictureBoxIcon.BorderStyleFlat = BorderStyle.None;
			pictureBoxIcon.Location = new System.Drawing.Point( 16, 24 );
			pictureBoxIcon.Name = "pictureBoxIcon";
			pictureBoxIcon.Size = new System.Drawing.Size( 32, 32 );
			pictureBoxIcon.TabIndex = 1;
			pictureBoxIcon.TabStop = false;

			//labelLanguage
			labelLanguage.AutoSize = true;
			labelLanguage.Font = Siemens.Welrator.Hmi.Utah.Text.FontGenerator.GenerateFont("Tahoma", 8.25F);
			labelLanguage.Image = null;
			labelLanguage.ImageAlign = ContentAlignment.MiddleCenter;
			labelLanguage.ImageIndex = 0;
			labelLanguage.Location = new System.Drawing.Point( 72, 40 );
			labelLanguage.Name = "labelLanguage";
			labelLanguage.Size = new System.Drawing.Size( 80, 16 );
			labelLanguage.TabIndex = 3;
			labelLanguage.Text = "Language";
			labelLanguage.TextAlign = ContentAlignment.MiddleRight;

			//labelLanguageText
			labelLanguageText.AutoSize = true;
			labelLanguageText.Font = Siemens.Welrator.Hmi.Utah.Text.FontGenerator.GenerateFont("Tahoma", 8.25F);
			labelLanguageText.Image = null;
			labelLanguageText.ImageAlign = ContentAlignment.MiddleCenter;
			labelLanguageText.ImageIndex = 0;
			labelLanguageText.Location = new System.Drawing.Point(160, 40);
			labelLanguageText.Name = "labelLanguageText";
			labelLanguageText.Size = new System.Drawing.Size(360, 16);
			labelLanguageText.TabIndex = 2;
			labelLanguageText.TextAlign = ContentAlignment.MiddleLeft;

			// ToolboxConfigDialog
			AcceptButton = buttonOK;
			AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			CancelButton = buttonCancel;
			ClientSize = new System.Drawing.Size(568, 438);
			Controls.Add(panelContent);
			Controls.Add(buttonCancel);
			Controls.Add(buttonOK);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			Name = "ToolboxConfigDialog";
			ShowInTaskbar = false;
			Text = "WinCC Flexible ES";
			panelContent.ResumeLayout(false);
			groupPanel.ResumeLayout(false);

			ResumeLayout(false);
		}
		#endregion

		private bool SpecialHandlingRequired()
		{
			// ModifierKeys reports only Shift, Control and Alt, so equality means all three are
			// held at once.
			if ( System.Windows.Forms.Control.ModifierKeys == (Keys.Shift | Keys.Control | Keys.Alt) )
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Disables the form, then turns the check flags into work. New toolbox items are built for
		/// controls marked for adding, and existing toolbox items are collected for controls marked
		/// for removal that are in the toolbox. Deletions are applied here and imports in
		/// CloseDialog.
		/// </summary>
		private void buttonOK_Click(object sender, EventArgs e)
		{
			this.Enabled = false;

			if ( _hashtableAddedItems != null )
			{
				_hashtableAddedItems.Clear();
				_hashtableAddedItems = null;
			}
			_hashtableAddedItems = new Hashtable( _hashtableItems.Count );

			if ( _hashtableItems != null && _hashtableItems.Count > 0 )
			{
                AxToolboxDataItem toolBoxDataItem;
				foreach ( object ob in _hashtableItems.Values )
				{
					AxItem item = ob as AxItem;

					if ( item.HasToBeAdded )
					{
						toolBoxDataItem = CreateToolboxItem( item );
						if ( toolBoxDataItem != null )
						{
							_arrayListImportedItems.Add( toolBoxDataItem );
						}
					}

					// Unchecking a control that was never in the toolbox sets HasToBeRemoved, but
					// there is nothing to delete, so only items with AlreadyInToolbox are
					// collected.
					if ( item.HasToBeRemoved && item.AlreadyInToolbox )
					{
						_arrayListRemoveItems.Add( item.AxToolboxItem );
					}
				}
			}

			if ( _arrayListRemoveItems.Count > 0 )
			{
				foreach ( AxToolboxDataItem item in _arrayListRemoveItems )
				{
					if ( item != null )
					{
						item.ToBeDeleted = true;
					}
				}

				_isModified = true;

				// The argument tells the service whether no imports follow this deletion.
				_toolboxService.DeleteItems( _arrayListImportedItems.Count <= 0 );
			}
			CloseDialog();
		}


		/// <summary>
		/// Toggles rows for black-listed controls. They are added unchecked, tagged BLACKLISTTAG,
		/// and shown with swapped fore and back colors; turning them off removes the tagged rows
		/// again.
		/// </summary>
		private void SwitchBlackListEntries()
		{
			listViewItems.SuspendLayout();

			if ( _blackListEntriesVisible )
			{
				System.Windows.Forms.ListView.ListViewItemCollection items = listViewItems.Items;

				string sTag = string.Empty;
				foreach( System.Windows.Forms.ListViewItem item in items )
				{
					sTag = item.Tag as string;
					if ( sTag == BLACKLISTTAG )
					{
						listViewItems.Items.RemoveAt( item.Index );
					}
				}
				_blackListEntriesVisible = false;
			}
			else
			{
				foreach ( object ob in _hashtableItems.Values )
				{
					AxItem mctItem = ob as AxItem;

					if ( mctItem.InBlackList )
					{
						System.Windows.Forms.ListViewItem listViewItem;
						listViewItem = listViewItems.Items.Add( mctItem.DisplayName );
						listViewItem.SubItems.Add( mctItem.OCXFileName );
						listViewItem.SubItems.Add( mctItem.LibraryName );
						listViewItem.SubItems.Add( mctItem.Guid.ToString() );
						listViewItem.Tag = BLACKLISTTAG;

						Color myColor = listViewItem.BackColor;
						listViewItem.BackColor = listViewItem.ForeColor;
						listViewItem.ForeColor = myColor;
					}
				}
				_blackListEntriesVisible = true;
			}
			listViewItems.ResumeLayout( true );
		}

		private void SwitchColumn()
		{
			// Three columns means the GUID column is hidden. Every row already holds the GUID as
			// its fourth sub item, so adding the column only makes it visible.
			columnGUID.Text = "GUID";
			columnGUID.Width = 200;
			
			if (listViewItems.Columns.Count == 3)
			{
				listViewItems.Columns.Add( columnGUID );
			}
			else
			{
				listViewItems.Columns.Remove( columnGUID );
			}
		}

		private bool _blackListEntriesVisible = false;

		/// <summary>
		/// Closes without touching the toolbox; pending add and remove flags are dropped with the
		/// dialog.
		/// </summary>
		private void buttonCancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Builds a toolbox item with the control's GUID. Its name is the ProgID part kept by the
		/// scan, or the display name when that part is empty. The icon bitmap is cloned and the
		/// original disposed, so the toolbox item owns its own copy.
		/// </summary>
		private AxToolboxDataItem CreateToolboxItem( AxItem axItem )
		{
			AxToolboxDataItem item = null;
			if ( axItem != null )
			{
				item = new AxToolboxDataItem();
				item.GUID = axItem.Guid;

				if ( axItem.ProgID == string.Empty )
				{
					item.Name = axItem.DisplayName;
					item.DisplayName = axItem.DisplayName;
				}
				else
				{
					item.Name = axItem.ProgID;
					item.DisplayName = axItem.ProgID;
				}
				Bitmap bmp = GetBitmap( axItem );
				if ( bmp != null )
				{
					item.Bitmap = bmp.Clone() as System.Drawing.Bitmap;
                    // Dispose has to be called on this bitmap!
                    // In case of exception prior to assignment, the whole Work Bench will crash with 0x80131604 popup.
                    bmp.Dispose();
				}
			}
			return item;
		}

		/// <summary>
		/// Passes collected imports to the My Controls pane and marks the configuration modified.
		/// Nothing is imported if the toolbox service was not found. Saving happens only when
		/// something was deleted or imported.
		/// </summary>
		private void CloseDialog()
		{
			System.Windows.Forms.Cursor.Current = _restoreCursor;

			if( _arrayListImportedItems.Count>0 )
			{
				if(_toolboxService!=null)
                {
                    string paneName = ToolboxConstants.MyControlsPaneName;
					_toolboxService.AddAxToolboxDataItems( (AxToolboxDataItem[]) _arrayListImportedItems.ToArray(typeof(AxToolboxDataItem)), paneName );
					_isModified = true;
					_arrayListImportedItems.Clear();
				}
			}

			// Make ToolboxService write our changes to disk
			if ( _isModified )
			{
				// This causes the whole toolbox to become serialized to disc
				// ( if a toolbox item is not ment to be serialized it is necessary
				// that the 'DefaultValue' attribute of that item is initialized with
				// true/false --> sealing the affair with '[DefaultValue( true )]' )
				_toolboxService.Configuration_SaveOCX();
			}

			Close();
		}

		private void Localize()
		{
			// Replaces the designer texts with localized strings; if the resources are missing,
			// the designer texts and the default "Unknown" text stay.
			ResourceManager l = new ResourceManager( typeof( Localization ) );

			if ( l != null )
			{
				try
				{
					this.Text = l.GetString( "Title" );
					labelVersion.Text = l.GetString( "ToolboxConfigDialog_Version" );
					labelLanguage.Text = l.GetString( "ToolboxConfigDialog_Language" );

					buttonCancel.Text = l.GetString( "ToolboxConfigDialog_Cancel" );
					buttonOK.Text = l.GetString( "ToolboxConfigDialog_OK" );

					columnLibrary.Text = l.GetString( "ToolboxConfigDialog_ColLibrary" );
					columnName.Text = l.GetString( "ToolboxConfigDialog_ColName" );
					columnPath.Text = l.GetString( "ToolboxConfigDialog_ColPath" );

					unknownString = l.GetString("ToolboxConfigDialog_Unknown");
				}
				catch(System.Resources.MissingManifestResourceException)
				{
				}
			}
		}
	}

}
