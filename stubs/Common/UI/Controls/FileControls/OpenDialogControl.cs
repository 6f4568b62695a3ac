// Plain stand-in of the host workbench: its file chooser panel.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Common.Base;

namespace Siemens.Welrator.Hmi.Utah.Common.UI.Controls.FileControls
{
    /// <summary>
    /// A file chooser: a side bar of folder shortcuts, the current folder with its sub-folders and the
    /// files that match the selected filter, a file-name box and a filter box. The name can always be typed.
    /// </summary>
    public class OpenDialogControl : Control
    {
        private readonly FlowLayoutPanel sideBar = new FlowLayoutPanel();
        private readonly System.Windows.Forms.TextBox folderBox = new System.Windows.Forms.TextBox();
        private readonly System.Windows.Forms.Button upButton = new System.Windows.Forms.Button();
        private readonly System.Windows.Forms.ListView fileList = new System.Windows.Forms.ListView();
        private readonly System.Windows.Forms.TextBox fileNameBox = new System.Windows.Forms.TextBox();
        private readonly ComboBox filterBox = new ComboBox();
        private readonly List<Regex[]> filterPatterns = new List<Regex[]>();
        private string folder;

        public OpenDialogControl(IContext context, string path)
            : this(context, path, BrowseModes.AllowFileName, false)
        {
        }

        /// <summary>path is the folder shown first (or a file in it); mode and the flag do not change this stand-in.</summary>
        public OpenDialogControl(IContext context, string path, BrowseModes mode, bool saveMode)
        {
            Size = new Size(560, 340);

            fileList.Dock = DockStyle.Fill;
            fileList.View = View.List;
            fileList.MultiSelect = false;
            fileList.HideSelection = false;
            fileList.SelectedIndexChanged += new EventHandler(OnFileListSelectedIndexChanged);
            fileList.ItemActivate += new EventHandler(OnFileListItemActivate);

            folderBox.ReadOnly = true;
            folderBox.Dock = DockStyle.Fill;
            upButton.Text = "Up";
            upButton.Dock = DockStyle.Right;
            upButton.Width = 40;
            upButton.Click += new EventHandler(OnUpClick);
            System.Windows.Forms.Panel folderRow = new System.Windows.Forms.Panel();
            folderRow.Dock = DockStyle.Top;
            folderRow.Height = folderBox.Height + 6;
            folderRow.Controls.Add(folderBox);
            folderRow.Controls.Add(upButton);

            filterBox.DropDownStyle = ComboBoxStyle.DropDownList;
            filterBox.Dock = DockStyle.Fill;
            filterBox.SelectedIndexChanged += new EventHandler(OnFilterChanged);
            fileNameBox.Dock = DockStyle.Fill;
            TableLayoutPanel nameRows = new TableLayoutPanel();
            nameRows.Dock = DockStyle.Bottom;
            nameRows.ColumnCount = 2;
            nameRows.RowCount = 2;
            nameRows.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            nameRows.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            nameRows.Controls.Add(NewLabel("File name:"), 0, 0);
            nameRows.Controls.Add(fileNameBox, 1, 0);
            nameRows.Controls.Add(NewLabel("Files of type:"), 0, 1);
            nameRows.Controls.Add(filterBox, 1, 1);
            nameRows.Height = 2 * (filterBox.Height + 8);

            sideBar.Dock = DockStyle.Left;
            sideBar.Width = 100;
            sideBar.FlowDirection = FlowDirection.TopDown;
            sideBar.WrapContents = false;
            sideBar.BackColor = SystemColors.ControlDark;

            Controls.Add(fileList);
            Controls.Add(folderRow);
            Controls.Add(nameRows);
            Controls.Add(sideBar);

            filterPatterns.Add(new Regex[] { WildcardToRegex("*") });
            if (string.IsNullOrEmpty(path) || Directory.Exists(path))
            {
                ShowFolder(path);
            }
            else
            {
                ShowFolder(Path.GetDirectoryName(path) ?? path);
            }
        }

        #region Properties
        /// <summary>The typed or chosen name; setting a full path also shows its folder.</summary>
        public string FileName
        {
            get
            {
                return fileNameBox.Text;
            }
            set
            {
                string name = value ?? string.Empty;
                if (Path.IsPathRooted(name) && Directory.Exists(Path.GetDirectoryName(name)))
                {
                    ShowFolder(Path.GetDirectoryName(name));
                    name = Path.GetFileName(name);
                }
                fileNameBox.Text = name;
            }
        }

        /// <summary>The full path of the file name in the current folder; empty when no name is given.</summary>
        public string SelectedFile
        {
            get
            {
                string name = fileNameBox.Text.Trim();
                if (name.Length == 0)
                {
                    return string.Empty;
                }
                return Path.Combine(folder, name);
            }
        }

        /// <summary>0-based index of the selected filter.</summary>
        public int SelectedFileFilterIndex
        {
            get { return Math.Max(filterBox.SelectedIndex, 0); }
        }

        /// <summary>A WinForms filter string: "Text|*.a;*.b|Text|*.*".</summary>
        public string FileFilter
        {
            set
            {
                filterBox.Items.Clear();
                filterPatterns.Clear();
                string[] parts = (value ?? string.Empty).Split('|');
                for (int i = 0; i + 1 < parts.Length; i += 2)
                {
                    string[] wildcards = parts[i + 1].Split(';');
                    Regex[] patterns = new Regex[wildcards.Length];
                    for (int j = 0; j < wildcards.Length; j++)
                    {
                        patterns[j] = WildcardToRegex(wildcards[j].Trim());
                    }
                    filterPatterns.Add(patterns);
                    filterBox.Items.Add(parts[i]);
                }
                if (filterPatterns.Count == 0)
                {
                    filterPatterns.Add(new Regex[] { WildcardToRegex("*") });
                }
                if (filterBox.Items.Count > 0)
                {
                    filterBox.SelectedIndex = 0;
                }
                ShowFolder(folder);
            }
        }
        #endregion

        /// <summary>Adds a side bar button that shows the given folder.</summary>
        public void AddSideBarIcon(Icon icon, string text, string folderPath)
        {
            System.Windows.Forms.Button button = new System.Windows.Forms.Button();
            button.Text = text;
            button.Size = new Size(90, 60);
            button.TextImageRelation = TextImageRelation.ImageAboveText;
            button.BackColor = SystemColors.Control;
            if (icon != null)
            {
                button.Image = icon.ToBitmap();
            }
            button.Tag = folderPath;
            button.Click += new EventHandler(OnSideBarClick);
            sideBar.Controls.Add(button);
        }

        #region Helpers
        private static System.Windows.Forms.Label NewLabel(string text)
        {
            System.Windows.Forms.Label label = new System.Windows.Forms.Label();
            label.Text = text;
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Left;
            return label;
        }

        private static Regex WildcardToRegex(string wildcard)
        {
            if (wildcard == "*.*")
            {
                wildcard = "*";
            }
            string pattern = "^" + Regex.Escape(wildcard).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
            return new Regex(pattern, RegexOptions.IgnoreCase);
        }

        private bool MatchesFilter(string name)
        {
            foreach (Regex pattern in filterPatterns[Math.Min(SelectedFileFilterIndex, filterPatterns.Count - 1)])
            {
                if (pattern.IsMatch(name))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Makes the folder current and lists its sub-folders and matching files.</summary>
        private void ShowFolder(string path)
        {
            folder = path ?? string.Empty;
            folderBox.Text = folder;
            fileList.BeginUpdate();
            fileList.Items.Clear();
            try
            {
                if (Directory.Exists(folder))
                {
                    string[] directories = Directory.GetDirectories(folder);
                    Array.Sort(directories, StringComparer.OrdinalIgnoreCase);
                    foreach (string directory in directories)
                    {
                        ListViewItem item = fileList.Items.Add(Path.GetFileName(directory) + Path.DirectorySeparatorChar);
                        item.Tag = directory;
                    }
                    string[] files = Directory.GetFiles(folder);
                    Array.Sort(files, StringComparer.OrdinalIgnoreCase);
                    foreach (string file in files)
                    {
                        string name = Path.GetFileName(file);
                        if (MatchesFilter(name))
                        {
                            fileList.Items.Add(name);
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                // an unreadable folder shows as empty
            }
            fileList.EndUpdate();
        }
        #endregion

        #region Event handlers
        private void OnFileListSelectedIndexChanged(object sender, EventArgs e)
        {
            if (fileList.SelectedItems.Count == 1 && fileList.SelectedItems[0].Tag == null)
            {
                fileNameBox.Text = fileList.SelectedItems[0].Text;
            }
        }

        /// <summary>A folder opens; a file is taken and the dialog's accept button is pressed.</summary>
        private void OnFileListItemActivate(object sender, EventArgs e)
        {
            if (fileList.SelectedItems.Count != 1)
            {
                return;
            }
            ListViewItem item = fileList.SelectedItems[0];
            if (item.Tag != null)
            {
                ShowFolder((string)item.Tag);
                return;
            }
            fileNameBox.Text = item.Text;
            Form form = FindForm();
            if (form != null && form.AcceptButton != null)
            {
                form.AcceptButton.PerformClick();
            }
        }

        private void OnUpClick(object sender, EventArgs e)
        {
            string current = folder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string parent = current.Length == 0 ? null : Path.GetDirectoryName(current);
            if (!string.IsNullOrEmpty(parent))
            {
                ShowFolder(parent);
            }
        }

        private void OnSideBarClick(object sender, EventArgs e)
        {
            ShowFolder((string)((Control)sender).Tag);
        }

        private void OnFilterChanged(object sender, EventArgs e)
        {
            ShowFolder(folder);
        }
        #endregion
    }
}
