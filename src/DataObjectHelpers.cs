using System;
using System.Drawing.Design;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Common.Utils;
using Siemens.Welrator.Hmi.Utah.Common.Services;
using Siemens.Welrator.Hmi.Utah.Library;
using Siemens.Welrator.Hmi.Utah.Project;
using Drawing = System.Drawing;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// Usefull methods for clipboard and drag and drop
    /// </summary>
    public sealed class DataObjectHelpers
    {
        /// <summary>
        /// because all methods are static, the constructor is private
        /// </summary>
        private DataObjectHelpers()
        {
        }
        
        /// <summary>
        /// Gets the drag drop effect for the specified dataobject and keyState
        /// and the Treenode for dropping.
        /// </summary>
        /// <param name="serviceContainer">the ServiceContainer</param>
        /// <param name="dataObject">the dataobject to be queried</param>
        /// <param name="keyState">the keyState to be taken into account</param>
        /// <param name="selectedTreeNode">the selectedNode where to drop</param>
        /// <param name="inLibrary">The library object (if known).</param>
        /// <returns>returns the allowed drag drop effect</returns>
        internal static DragDropEffects GetEffects(IServiceContainer serviceContainer, IDataObject dataObject, int keyState, TreeNode selectedTreeNode, ILibrary inLibrary)
        {
            // Result starts as None, so a null data object, or one matching no check below, yields
            // no drop.
            DragDropEffects dragDropEffect = DragDropEffects.None;
            if (dataObject == null)
            {
                return dragDropEffect;
            }
            // File drops are judged first. GetEffects_Files returns Move for library files only
            // and Link for image files only, and these two values are used below as markers, not
            // as the final effect.
            if (dataObject.GetDataPresent(DataFormats.FileDrop))
            {
                dragDropEffect = GetEffects_Files(dataObject);
            }
            // A library file drop (marker Move) is turned into Link and returned at once, before
            // the library state and "not supported" checks, so it can be dropped even on a
            // read-only or uninstalled library.
            if (dragDropEffect == DragDropEffects.Move)
            {
                dragDropEffect = DragDropEffects.Link;
                return dragDropEffect;
            }

            // An explicitly passed library wins; the selected node's library is used only when
            // none was passed.
            ILibrary aLibrary = inLibrary;
            // The cast assumes every node in this tree derives from LibraryTreeNodeBase; any other
            // node type throws InvalidCastException here.
            if (selectedTreeNode != null && aLibrary == null)
            {
                // Gets the library of the selected node, to decide whether or nor
                // dragging/copied items are allowed..
                aLibrary = ((LibraryTreeNodeBase)selectedTreeNode).Library;
            }
            // With no library known at all, this restriction is skipped and the data formats alone
            // decide.
            if (aLibrary != null)
            {
                // Only allow dragging/pasting in user libraries which are installed and not readonly.
                if (
                        (aLibrary.State != LibraryStates.USERLIBRARY_INSTALLED) ||
                        (aLibrary.Readonly == true)
                   )
                {
                    return DragDropEffects.None;
                }
            }

            // If there is the LibraryNotSupported flag - don't drop anything here.
            if (dataObject.GetDataPresent("utah_library_notsupported"))
            {
                return DragDropEffects.None;
            }
            // Image files (marker Link) are accepted here, but only after passing the
            // writable-library and "not supported" checks above.
            if (dragDropEffect == DragDropEffects.Link)
            {
                // This means it's a file, ignore all the rest...
                return dragDropEffect;
            }
            // The order of the format checks matters: library clipboard data wins over component
            // types, which win over project root objects, then bitmap/metafile, then text, and
            // only then plugin formatters.
            if (dataObject.GetDataPresent("utah_library_data"))
            {
                // From Library:
                return GetEffects_LibraryData(dataObject, aLibrary, keyState, selectedTreeNode);
            }
            if (dataObject.GetDataPresent("component_types"))
            {
                return GetEffects_Graphics(dataObject);
            }


            // GetRootObjectInfos asks the formatter service for a project merger, so this is the
            // first step that needs serviceContainer.
            IList rootObjectInfos = GetRootObjectInfos(serviceContainer, dataObject);
            if (rootObjectInfos != null)
            {
                return GetEffects_RootObjectInfos(rootObjectInfos);
            }


            // Pictures and plain text are always copied, never moved or linked.
            if (dataObject.GetDataPresent(DataFormats.Bitmap) || dataObject.GetDataPresent(DataFormats.MetafilePict))
            {
                dragDropEffect = DragDropEffects.Copy;
                return dragDropEffect;
            }
            else if (dataObject.GetDataPresent(DataFormats.Text))
            {
                dragDropEffect = DragDropEffects.Copy;
                return dragDropEffect;
            }
            else
            {
                // Last resort: any format a registered formatter claims to support is copied.
                dragDropEffect = GetEffects_UtahPlugins(serviceContainer, dataObject);
            }
            return dragDropEffect;
        }

        /// <summary>
        /// Decides copy or move for data that came from a library. Returns None when the
        /// "utah_library_data" entry is not a LibraryClipboardInfo.
        /// </summary>
        private static DragDropEffects GetEffects_LibraryData(IDataObject dataObject, ILibrary targetLibrary, int keyState, TreeNode selectedTreeNode)
        {
            DragDropEffects dragDropEffect = DragDropEffects.None;
            LibraryClipboardInfo info = dataObject.GetData("utah_library_data") as LibraryClipboardInfo;
            if (info != null)
            {
                // Different library by default so that, with no target library known, items are
                // copied between libraries rather than moved.
                bool isTargetLibrarySame = false;   // default value DO NOT CHANGE (Copy/Paste between all Libraries!!!)
                // Same project by default, so an unknown drop target still allows copy; these two
                // values are only replaced when targetLibrary is known.
                bool isSameProject = true;          // default value DO NOT CHANGE (we dont know in which Project we drop, so if in doubt, there must be possible)

                if (targetLibrary != null)
                {
                    isSameProject = info.IsSameProject();
                    isTargetLibrarySame = info.IsSameLibrary(targetLibrary);
                }
                bool dragdropfailed = false;
                // SHIFT may turn a copy into a move only within the same project and from a
                // writable source library.
                bool isCopyEnabled = (isSameProject) && (!info.LibraryReadOnly);

                if (info.ContainsCategory) // CAT!
                {
                    // Category drops need a target node to compare paths against; without one
                    // nothing is allowed.
                    if (selectedTreeNode == null)
                    {
                        return dragDropEffect;
                    }
                    // Only a drop into the same library of the same project can be a move;
                    // everything else below becomes a copy.
                    if (isSameProject && isTargetLibrarySame != false)
                    {
                        // same project
                        // same library
                        // check that we don't move the selected categorie into itself:
                        string strCatFullPathTarget = ((LibraryTreeNodeBase)selectedTreeNode).FullPathHashCode;
                        string strCatFullPathDragged = info.CategoryPath;
                        // Refuses when the target path starts with the dragged category path.
                        // Example: dragging "A\B\" onto "A\B\" or onto "A\B\C\" returns None.
                        if (strCatFullPathTarget.StartsWith(strCatFullPathDragged, StringComparison.Ordinal))
                        {
                            // can't move a category into itself !
                            return dragDropEffect;
                        }

                        // check if we move the selected category back to its top
                        // if so, deny drag drop, but remember the situation for copy
                        string[] arrTarget = strCatFullPathTarget.Split('\\');
                        string[] arrDragged = strCatFullPathDragged.Split('\\');
                        if (arrDragged.Length - arrTarget.Length == 1)
                        {
                            bool bIsSameLeaf = true;
                            // Compares every target segment except the target's last one, the empty
                            // part after its closing "\", with the dragged path. Example: target
                            // "A\B\" and dragged "A\B\C\" is the same leaf, target "A\X\" is not.
                            for (int i = 0; i < arrTarget.Length - 1; i++)
                            {
                                if (!arrTarget[i].Equals(arrDragged[i]))
                                {
                                    bIsSameLeaf = false;
                                    break;
                                }
                            }
                            // In the same-leaf case a drag gives None, but a paste still gives
                            // Copy; dragdropfailed lets CTRL turn the failed drag into a copy
                            // below.
                            if (bIsSameLeaf)
                            {
                                dragDropEffect = DragDropEffects.None;
                                if (!info.WasDragDropData)
                                {
                                    // special case - Allow drop of params category in same library
                                    // by using CTRL-V in order to enable param set editing via xml.
                                    return DragDropEffects.Copy;
                                }
                                else
                                {
                                    dragdropfailed = true;
                                }
                            }
                            else
                            {
                                dragDropEffect = DragDropEffects.Move;
                            }
                        }
                        else
                        {
                            dragDropEffect = DragDropEffects.Move;
                        }
                    }
                    else
                    {
                        // other project or other library
                        // default behaviour d&d different library, from HMI-Explorer to Library and vice versa
                        dragDropEffect = DragDropEffects.Copy;
                    }
                    // Pasted category data returns here, so the SHIFT/CTRL handling below applies
                    // only to dragged categories.
                    if (info.WasDragDropData == false)
                    {
                        return dragDropEffect;
                    }
                    // otherwise look below for paste...
                }
                else if (info.IsToolboxItem)
                {
                    ToolboxDataItem item = info.ToolboxDataItem;
                    if (item != null)
                    {
                        // A toolbox item that is not predefined keeps None, unless the key
                        // handling below changes it.
                        if (item.IsPredefined)
                        {
                            // Predefined Elements are always copied:
                            dragDropEffect = DragDropEffects.Copy;
                            // This is like copying, so opposite of drag, my needs control modifier keys!
                            isCopyEnabled = false;
                        }
                    }
                }
                else // LibItem a single SUB-Project
                {
                    if (isSameProject)
                    {
                        // A move needs the same project, the same library and a drag; pasting into
                        // the same library always copies.
                        if ((isTargetLibrarySame) && (info.WasDragDropData))
                        {
                            dragDropEffect = DragDropEffects.Move;
                            SubcategoryTreeNode subCatSel = selectedTreeNode as SubcategoryTreeNode;
                            if (subCatSel != null)
                            {
                                // but only if we drop on the same category as dragging
                                if (info.IsSameSubCategory(subCatSel.SubCategory))
                                {
                                    dragDropEffect = DragDropEffects.Copy;
                                }
                            }
                        }
                        else
                        {
                            // A Lib Item dragged from another Library (to a different Category for example...)
                            dragDropEffect = DragDropEffects.Copy;
                        }
                    }
                    else
                    {
                        // Another project, always copy
                        dragDropEffect = DragDropEffects.Copy;
                    }
                }
                // to ensure that there are no changes in default behavior for LibraryToMHP
                // serviceContainer is not used.
                if ((dragDropEffect.Equals(DragDropEffects.Copy)) && (isCopyEnabled != false) && (keyState == 5))  // SHIFT
                {
                    dragDropEffect = DragDropEffects.Move;
                }
                else if ((dragDropEffect.Equals(DragDropEffects.Move)) && (keyState == 9)) // CTRL
                {
                    dragDropEffect = DragDropEffects.Copy;
                }
                else if (dragDropEffect.Equals(DragDropEffects.None))
                {
                    // Only the refused same-leaf category drag can be rescued by CTRL; every other
                    // None stays None.
                    if ((dragdropfailed) && (keyState == 9)) // CTRL
                    {
                        dragDropEffect = DragDropEffects.Copy;
                    }
                }
                return dragDropEffect;
            }
            return dragDropEffect;
        }

        /// <summary>
        /// Returns Copy only when both services are present and the formatter reports the data
        /// object as supported; otherwise None.
        /// </summary>
        private static DragDropEffects GetEffects_UtahPlugins(IServiceContainer serviceContainer, IDataObject dataObject)
        {
            DragDropEffects dragDropEffect = DragDropEffects.None;

            if (serviceContainer != null)
            {
                IFormatterService formatterService = serviceContainer.GetService(typeof(IFormatterService)) as IFormatterService;
                IContext context = serviceContainer.GetService(typeof(IContext)) as IContext;

                if (formatterService != null && context != null)
                {
                    if (formatterService.IsDataObjectSupported(dataObject, context))
                    {
                        dragDropEffect = DragDropEffects.Copy;
                        return dragDropEffect;
                    }
                }
            }
            return dragDropEffect;
        }

        /// <summary>
        /// Returns null when the formatter service or context is missing, which makes the caller go
        /// on to the picture and text checks. serviceContainer itself must not be null here.
        /// </summary>
        private static IList GetRootObjectInfos(IServiceContainer serviceContainer, IDataObject dataObject)
        {
            IList rootObjectInfos = null;

            IFormatterService formatterService = serviceContainer.GetService(typeof(IFormatterService)) as IFormatterService;
            IContext context = serviceContainer.GetService(typeof(IContext)) as IContext;
            if (formatterService != null && context != null)
            {
                IProjectMerger projectMerger = formatterService.GetProjectMerger(context, dataObject);
                rootObjectInfos = projectMerger.GetRootObjectInfos();
            }
            return rootObjectInfos;
        }

        
        // Return effect after checking the RootObjectInfos
        private static DragDropEffects GetEffects_RootObjectInfos(IList rootObjectInfos)
        {
            DragDropEffects effect = DragDropEffects.None;
            
            // An empty list gives None, not Copy.
            if (rootObjectInfos.Count > 0)
            {
                RootObjectInfo rootObjectInfoFolder = null;
                for (int i = 0; i < rootObjectInfos.Count; i++)
                {
                    rootObjectInfoFolder = rootObjectInfos[i] as RootObjectInfo;
                    if (rootObjectInfoFolder != null)
                    {
                        // A single device, either as an object or as a device folder, refuses the
                        // whole drop, even when other entries are allowed.
                        if (TypeResolver.IsDevice(rootObjectInfoFolder.Handle.HmiType))
                        {
                            effect = DragDropEffects.None;
                            return effect;
                        }
                        if (rootObjectInfoFolder.Data is CopyPasteFolderInfo &&
                                ((CopyPasteFolderInfo)rootObjectInfoFolder.Data).FolderType == FolderTypes.Device)
                        {
                            effect = DragDropEffects.None;
                            return effect;
                        }
                    }
                }

                // If we get here, there is no Device in the folder:
                effect = DragDropEffects.Copy;
                return effect;
            }
            
            return effect;
        }
        
        /// <summary>
        /// Any "Softkey" entry in the semicolon-separated type list refuses the drop. Example:
        /// "Button;Softkey" gives None, while "Button;Circle" gives Copy.
        /// </summary>
        private static DragDropEffects GetEffects_Graphics(IDataObject dataObject)
        {
            DragDropEffects effect = DragDropEffects.None;
            if (dataObject.GetDataPresent("component_types"))
            {
                string strCompTypes = dataObject.GetData("component_types") as string;
                // Expects a string; other data under this format makes strCompTypes null and Split
                // throws.
                foreach (string compType in strCompTypes.Split(';'))
                {
                    if (compType.Equals("Softkey"))
                    {
                        return effect;
                    }
                }
                effect = DragDropEffects.Copy;
            }
            return effect;
        }

        /// <summary>
        /// Returns Move when library files and no images were dropped, Link when images and no
        /// library files were dropped, and None for a mix or for neither. Other file types are
        /// ignored, so "a.png" plus "b.txt" still gives Link.
        /// </summary>
        private static DragDropEffects GetEffects_Files(IDataObject dataObject)
        {
            DragDropEffects effect = DragDropEffects.None;

            // file drop info contained
            System.Array data = dataObject.GetData(DataFormats.FileDrop) as System.Array;
            if (data != null)
            {
                string filename = string.Empty;
                bool isImage = false;
                bool isLibFile = false;
                string[] arrImageFormats = new string[7] {".bmp", ".jpg", ".gif", ".png", ".tif", ".wmf", ".emf"};
                ArrayList arrayListImageFormats = new ArrayList(arrImageFormats);
                string libFileFormatText = ".wlf";

                for (Int32 i = 0; i < data.Length; i++)
                {
                    filename = data.GetValue(i).ToString();
                    // The extension is lowercased before comparison, so ".PNG" matches ".png".
                    string filenameExtension = FileSystemHelper.PathGetExtension(filename).ToLower();

                    if (arrayListImageFormats.Contains(filenameExtension))
                    {
                        isImage = true;
                    }
                    else if (filenameExtension == libFileFormatText)
                    {
                        isLibFile = true;
                    }
                }
                if (isLibFile)
                {
                    if (!isImage)
                    {
                        return DragDropEffects.Move;
                    }
                }
                else if (isImage)
                {
                    return DragDropEffects.Link;
                }
            }
            return effect;
        }

        /// <summary>
        /// Gets the dataObject which represents the specified
        /// hmiLibraryItem.
        /// </summary>
        /// <param name="hmiLibraryItem">the hmiLibraryItem to be presented by
        /// a dataObject</param>
        /// <param name="isDragDrop">indicator if the dataObject is used for
        /// drag drop or not</param>
        /// <param name="isCut">Indicates if the dataObject is cut or copy
        /// (usable for graphics only
        /// </param>
        /// <returns>returns the appropriate dataObject</returns>
        internal static IDataObject Create(
            ILibraryItem hmiLibraryItem,
            bool isDragDrop,
            bool isCut)
        {
            IDataObject dataObject = null;
            if (hmiLibraryItem != null)
            {
                // The formatter service is read from the item's own context and is not
                // null-checked.
                IFormatterService formatterService = hmiLibraryItem.Context.GetService(typeof(IFormatterService)) as IFormatterService;
                IUtahFormatter formatter = formatterService.GetFormatter(hmiLibraryItem.Context);
                // A full clone is requested; the comment says the render mode makes no difference
                // to it.
                formatter.CopyMode = CopyModes.FullClone;    // for mini or export project it does not matter
                formatter.AddRootObject(hmiLibraryItem);
                // Only a cut renders a mini project into the data object; a copy keeps just the
                // root object.
                if (isCut)
                {
                    formatter.RenderMiniProject();
                }
                dataObject = formatter.DataObject;
                // "utah_quiet" is set on every created data object, just as Fill does.
                dataObject.SetData("utah_quiet", true);
            }
            return dataObject;
        }

        /// <summary>
        /// This method creates a data object from a category.
        /// It is assumed use between HMI-Explorer and Library, also Libraries into Libraries and back (Library Copy). 
        /// The category can be a "normal" XML path (we don't know why!), a top level category (and this was the only situation used so far...) 
        /// and a sub category.
        /// </summary>
        /// <param name="subCategory">the subCategory to be presented by a dataObject</param>
        /// <param name="isDragDrop">indicator if the dataObject is used for
        /// drag drop or not</param>
        /// <param name="isCut">Indicates if the dataObject is cut or copy</param>
        /// <returns>returns the appropriate dataObject</returns>
        internal static IDataObject Create(
            SubCategory subCategory,
            bool isDragDrop,
            bool isCut)
        {
            IDataObject dataObject = null;
            if (subCategory != null)
            {
                // Same steps as the item overload, but the root object added is the owning
                // LibraryCategory, not the subcategory itself.
                IFormatterService formatterService = subCategory.LibraryCategory.Context.GetService(typeof(IFormatterService)) as IFormatterService;
                IUtahFormatter formatter = formatterService.GetFormatter(subCategory.LibraryCategory.Context);
                formatter.CopyMode = CopyModes.FullClone;    // for mini or export project it does not matter
                formatter.AddRootObject(subCategory.LibraryCategory);
                if (isCut)
                {
                    formatter.RenderMiniProject();
                }

                dataObject = formatter.DataObject;
                dataObject.SetData("utah_quiet", true);
            }
            return dataObject;
        }

        /// <summary>
        /// Fills the specified DataObject with all necessary information
        /// to be pasted and recognized appropriately in the LibrarySnapIn
        /// or HMI-Explorer
        /// </summary>
        /// <param name="targetDataObject">the dataObject to be modified</param>
        /// <param name="libraryItemCollection">the libraryItemCollection</param>
        /// <param name="libraryItemDataObject">the dataObject of the libraryItem only for LibraryItemsOnly</param>
        /// <param name="toolboxDataItem">the toolboxDataItem representing
        /// the original dataObject from whoich is copied in the LibrarySnapIn</param>
        /// <param name="displayName">the displayName to be used in
        /// the LibrarySnapIn</param>
        /// <param name="sourceLibrary">The library containing the category or libraryItem. May be null, inCase only the toolboxDataItem is given.</param>
        /// <param name="sourceSubCategory">the subCategory (ILibraryCategory) belonging to the dataObject (or null)</param>
        /// <param name="wasDragDrop">Information for LibraryIS, enables special actions for dragging between libraries</param>
        internal static void Fill(
            IDataObject targetDataObject,
            ICollection libraryItemCollection,
            IDataObject libraryItemDataObject,
            ToolboxDataItem toolboxDataItem,
            string displayName,
            ILibrary sourceLibrary,
            ILibraryCategory sourceSubCategory,
            bool wasDragDrop,
            bool isScreenModule)
        {
            IDataObject dataObject = null;
            // Without a toolbox item nothing is written, and targetDataObject is left unchanged.
            if (toolboxDataItem == null)
            {
                return;
            }
            if (toolboxDataItem.DataDescription != null)
            {
                // The flag is set on the toolbox item's own data before cloning, so the clone
                // carries it and the source keeps it too.
                toolboxDataItem.DataDescription.SetData("utah_quiet", true);
            }
            // UtahDataObject is cloned through its own Clone; any other data object through
            // ToolboxDataItem.CloneDataObject.
            if (toolboxDataItem.DataDescription is UtahDataObject)
            {
                dataObject = ((UtahDataObject)toolboxDataItem.DataDescription).Clone() as UtahDataObject;
            }
            else
            {
                dataObject = ToolboxDataItem.CloneDataObject(toolboxDataItem.DataDescription);            
            }

            if (dataObject == null)
            {
                return;
            }

            object objData = null;
            // Every format of the clone is copied into the target, overwriting entries of the same
            // name.
            foreach (string format in dataObject.GetFormats())
            {
                objData = dataObject.GetData(format);
                targetDataObject.SetData(format, objData);
            }

            // Set again on the target, since the clone might not carry it.
            targetDataObject.SetData("utah_quiet", true);

            LibraryClipboardInfo info = new LibraryClipboardInfo(
                toolboxDataItem,
                displayName,
                sourceLibrary,
                sourceSubCategory,
                wasDragDrop,
                isScreenModule);           

            if (libraryItemDataObject != null)
            {
                info.LibraryItemDataObject = libraryItemDataObject as UtahDataObject;
            }
            if (libraryItemCollection != null)
            {
                info.LibraryItemCollection = libraryItemCollection;
            }
            
            // Written after the copied formats, so this entry replaces any "utah_library_data"
            // that came with the clone.
            targetDataObject.SetData("utah_library_data", info);
            
            // Also add a "component_types" type:
            // This is used especially for graphic recognition
            if (targetDataObject.GetDataPresent("component_types") == false)
            {
                string tempTypeName = toolboxDataItem.TypeName;
                // For "LibraryItem" no component type is added; the library data above is already
                // set.
                if (tempTypeName == "LibraryItem")
                {
                    // obsolete
                    return;
                }
                // Keeps only the part after the last dot. Example: "Ns.Sub.Button" becomes
                // "Button". With no dot (pos -1) or a leading dot (pos 0) the name is used whole.
                int pos = tempTypeName.LastIndexOf(".");
                if (pos > 0 && pos < tempTypeName.Length)
                {
                    tempTypeName = tempTypeName.Substring(pos + 1);
                }
                targetDataObject.SetData("component_types", tempTypeName);
            }
        }

        /// <summary>
        /// Extracts the information from the dataObject to set
        /// both displayName of the old objects (categories) and
        /// those of the new objects.
        /// </summary>
        /// <param name="defaultMultiselection">the default multiselection to be taken into account if no displayName is available</param>
        /// <param name="dataObject">the dataObject to be queried</param>
        /// <param name="displayName">the displayName to be updated</param>
        /// <param name="toolboxDataItem">the toolboxDataItem to be updated</param>
        /// <returns>Returns snap-in of newly created object or null of no new object is created</returns>
        internal static ISnapIn ExtractInformation(
            string defaultMultiselection,
            IDataObject dataObject,
            string displayName,
            ToolboxDataItem toolboxDataItem)
        {
            bool GOTDISPLAYNAME = false;        //flag to indicate of displayName was already set

            Drawing.Icon icon = null;           // icon of object
            ISnapIn newSnapIn = null;           // hmi explorer ISnapIn for newly created object  

            // dataObject includes the root object. First object in the list.
            // Monitor standard datafield "displayName" of IHmiObjectManagerResources interface  of that hmi object
            // Result of displayName of the IHmiObjectManagerResources will be store in the toolbox data item.
            HmiObjectHandle handle = HmiObjectHandle.Empty;
            // Number of root objects; a value above 1 gives the plural display name below.
            int multisel = 0;
            if (dataObject != null)
            {
                object objDataHandle = dataObject.GetData("utah_root_objects");
                if (objDataHandle != null)
                {
                    ArrayList handles = objDataHandle as ArrayList;
                    // Reads Count before the null test, so data under "utah_root_objects" must be
                    // an ArrayList.
                    multisel = handles.Count;
                    if (handles != null && multisel > 0)
                    {
                        // Only the first root object gives the snap-in, name and icon.
                        handle = (HmiObjectHandle)handles[0];
                    }
                }

                if (handle != HmiObjectHandle.Empty)
                {
                    UiSimplifier uiSimplifier = new UiSimplifier(HmiSimplifier.GetMainProjectContext());
                    newSnapIn = uiSimplifier.GetSnapInForHmiObject(handle.HmiType);
                    HmiSimplifier hmiSimplifier = null;
                    // The formatter can be stored directly or wrapped in a
                    // UtahFormatterSerializer; both forms are accepted.
                    IUtahFormatter formatter = dataObject.GetData("utah_formatter") as IUtahFormatter;
                    if (formatter == null)
                    {
                        UtahFormatterSerializer formatterSerializer = dataObject.GetData("utah_formatter") as UtahFormatterSerializer;
                        if (formatterSerializer != null)
                        {
                            formatter = formatterSerializer.Formatter as IUtahFormatter;
                        }
                    }

                    // The objects are looked up in the formatter's source project when one is
                    // known, else in the main project.
                    if (formatter != null && formatter.SourceContext != null)
                    {
                        hmiSimplifier = new HmiSimplifier(formatter.SourceContext);
                    }
                    else
                    {
                        hmiSimplifier = new HmiSimplifier(HmiSimplifier.GetMainProjectContext());
                    }    
                        
                    if (hmiSimplifier != null)
                    {
                        IHmiObjects handleManager = hmiSimplifier.GetManagerForHmiObject(handle.HmiType);
                        if (handleManager != null)
                        {
                            IHmiObject NewHmiObject = handle.GetHmiObject(handleManager);

                            if (NewHmiObject != null)
                            {
                                if (NewHmiObject as IHmiObjectResources != null)
                                {
                                    displayName = (NewHmiObject as IHmiObjectResources).GetDisplayName();
                                }
                                else
                                {
                                    displayName = NewHmiObject.Name;
                                }
                                GOTDISPLAYNAME = true;
                            }

                            IHmiObjectManagerResources objmngrres = handleManager as IHmiObjectManagerResources;
                            if (objmngrres != null)
                            {
                                // object icon
                                icon = objmngrres.GetInstanceIcon();
                                // Folders without their own icon take the folder icon of the type
                                // they contain.
                                if (icon == null
                                        && handleManager.HmiType == TypeResolver.Folder)
                                {
                                    IHmiFolder folder = NewHmiObject as IHmiFolder;
                                    if (folder != null)
                                    {
                                        IHmiObjects objs = hmiSimplifier.GetManagerForHmiObject(folder.SourceHmiType);
                                        if (objs != null)
                                        {
                                            IHmiObjectManagerResources objrs = objs as IHmiObjectManagerResources;
                                            if (objrs != null)
                                            {
                                                icon = objrs.GetFolderIcon(false);
                                            }
                                        }
                                    }
                                }
                                // Example: 3 objects with plural "Screens" give "3 Screens"; with
                                // no plural the name is defaultMultiselection followed by "3".
                                if (multisel >1)
                                {
                                    string hmitypenahmeplural = objmngrres.HmiTypeNamePlural;
                                    if (hmitypenahmeplural == null)
                                    {
                                        hmitypenahmeplural = string.Empty;
                                    }
                                    if (hmitypenahmeplural.Length == 0)
                                    {
                                        displayName = defaultMultiselection + multisel.ToString();
                                    }
                                    else
                                    {
                                        displayName = multisel.ToString() + " " + hmitypenahmeplural;
                                    }
                                    GOTDISPLAYNAME = true;
                                }
                                // Falls back to the singular type name when nothing or an empty
                                // name was found.
                                if ((GOTDISPLAYNAME == false) || (displayName == null) || (displayName.Length == 0))
                                {
                                    // no display name could be determined, use simple type name
                                    GOTDISPLAYNAME = true;
                                    displayName = objmngrres.HmiTypeName;
                                }
                            }
                        }
                    }
                    // Last fallback: the text after the last dot of the type name. When there is
                    // no dot, displayName keeps the value passed in.
                    if ((GOTDISPLAYNAME == false) || (displayName == null) || (displayName.Length == 0))
                    {

                        // if we don't have an IUtahObjectManager, use name of type instead:
                        string hmitypename = handle.HmiType.ToString();
                        int pos = hmitypename.LastIndexOf('.');
                        if (pos > 0 && hmitypename.Length > pos + 1)
                        {
                            displayName = hmitypename.Substring(pos + 1);
                        }
                    }
                }
            }

            // update toolbox data object with snapin object name and icon
            if (toolboxDataItem == null)
            {
                return newSnapIn;
            }
            if (icon != null)
            {
                // The icon is drawn into new 16x16 and 48x48 bitmaps, first scaled to that size
                // when its height differs. Only the scaled copies are disposed, never the
                // manager's icon.
                toolboxDataItem.SmallImage = new Drawing.Bitmap(16, 16);
                Drawing.Graphics grph = Drawing.Graphics.FromImage(toolboxDataItem.SmallImage);
                if (grph != null)
                {
                    Drawing.Icon modifiedIcon = null;
                    if (icon.Height != 16)
                    {
                        modifiedIcon = new Drawing.Icon(icon, new Drawing.Size(16, 16));
                    }
                    if (modifiedIcon != null)
                    {
                        grph.DrawIcon(modifiedIcon, new Drawing.Rectangle(new Drawing.Point(0, 0), new Drawing.Size(16, 16)));
                        modifiedIcon.Dispose();
                    }
                    else
                    {
                        grph.DrawIcon(icon, new Drawing.Rectangle(new Drawing.Point(0, 0), new Drawing.Size(16, 16)));
                    }
                    grph.Dispose();
                }

                toolboxDataItem.LargeImage = new Drawing.Bitmap(48, 48);
                Drawing.Graphics lrgrph = Drawing.Graphics.FromImage(toolboxDataItem.LargeImage);
                if (lrgrph != null)
                {
                    Drawing.Icon modifiedIconLarge = null;
                    if (icon.Height != 48)
                    {
                        modifiedIconLarge = new Drawing.Icon(icon, new Drawing.Size(48, 48));
                    }
                    if (modifiedIconLarge != null)
                    {
                        lrgrph.DrawIcon(modifiedIconLarge, new Drawing.Rectangle(new Drawing.Point(0, 0), new Drawing.Size(48, 48)));
                        modifiedIconLarge.Dispose();
                    }
                    else
                    {
                        lrgrph.DrawIcon(icon, new Drawing.Rectangle(new Drawing.Point(0, 0), new Drawing.Size(48, 48)));
                    }
                    lrgrph.Dispose();
                }
            }
            
            // Display name and data object are set even when no icon was found; DataDescription is
            // replaced by the given dataObject, which may be null.
            toolboxDataItem.DisplayName = displayName;
            toolboxDataItem.DataDescription = dataObject;

            return newSnapIn;
        }
    } // DataObjectHelpers
}
