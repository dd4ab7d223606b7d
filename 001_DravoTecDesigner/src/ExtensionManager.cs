/*
 * Shows a modal list of chart extensions recorded under the product's registry key, lets the user
 * tick which ones to use, and then references and instantiates the ticked ones. Launch creates the
 * form and calls Run. Run reads settings from the registry, fills the owner-drawn list through
 * ExtensionsList, and shows the dialog. On OK it loads each ticked, installed extension, writes
 * item data back through UpdateRegistry, and adds the new components to the container. The
 * selected row is shown by a panel laid over the list, which OnSelectionChanged,
 * OnExtensionsMeasureItem and OnExtensionsDrawItem keep in step. When CheckForNew is set, a worker
 * thread asks a web service for more extensions and appends them on the UI thread.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using DravoTec.Designer.ExtensionService;
using System.Globalization;

namespace DravoTec.Designer
{
	public class ExtensionManager : ShadowedForm
	{
		/// <summary>
		/// Lets WorkerProc hand FinishedProc to the UI thread through BeginInvoke.
		/// </summary>
		private delegate void UpdateCallback();

		/// <summary>
		/// One list row; ToString returns Name, so the plain list text is the extension name.
		/// </summary>
		private class ExtensionItem
		{
			public string Name;
			public string Description;
			public string AssemblyName;
			public string ClassName;
			public string MoreUrl;
			public Bitmap Icon;
			public bool NewControl;
			/// <summary>
			/// A non-combinable item excludes every other non-combinable item; UnuseAll enforces
			/// this when one is ticked.
			/// </summary>
			public bool Combinable;
			/// <summary>
			/// Run loads an item only when both IsUsed and IsInstalled are true.
			/// </summary>
			public bool IsUsed;
			public bool IsNew;
			public bool IsReferenced;
			public bool IsInstalled;

			public override string ToString()
			{
				return Name;
			}
		}

		/// <summary>
		/// The selected item; OnExtensionsDrawItem shows it through panelExtension instead of
		/// painting it.
		/// </summary>
		private ExtensionItem current;
		private string             moreReferences;
		private string             moreExtensions;
		private string             serviceUrl;
		private DateTime           lastInfoFromService;
		private bool               checkForNew;
		private Image              imageNew;
		private bool               updating; // suppressing rendering
		private bool               measuringSelection; // selected item is measured with the panel height
		/// <summary>
		/// Index of the previously selected row, or -1 before the first selection; that row is
		/// re-inserted so it shrinks back to normal height.
		/// </summary>
		private int                lastIndex = -1;
		/// <summary>
		/// Written by the worker thread and read, then cleared, by FinishedProc on the UI thread.
		/// </summary>
		private ExtensionService.ExtensionInfo [] availableExtensions;

		public ExtensionManager()
		{
			InitializeComponent();
			// Default kept when the registry has no parseable LastInfoFromService value.
			lastInfoFromService = new DateTime(2005, 1, 1);
			Icon = ChartDesignerHelpers.LoadIconResource("charticon.ico");
			Moveable = true;
			this.AutoScaleDimensions = new SizeF(96f, 96f);
			this.AutoScaleMode = AutoScaleMode.Dpi;
		}

		/// <summary>
		/// Returns null when the registry key is missing or has no subkeys, when the UI is off for
		/// a new chart, or when the dialog is cancelled; otherwise returns the created components,
		/// which may be none.
		/// </summary>
		public static IComponent [] Launch(ITypeResolutionService typeResolution, IContainer container, Type componentType, bool newChart)
		{
			ExtensionManager extensionManager = new ExtensionManager();
			return extensionManager.Run(typeResolution, container, componentType, newChart);
		}

		IComponent [] Run(ITypeResolutionService typeResolution, IContainer container, Type componentType, bool newChart)
		{
			string registryKeyPath =
				string.Format(
					CultureInfo.InvariantCulture,
					"{0}\\Extensions",
					ProductInfo.RegistryPath
				);

			RegistryKey extensionKey = null;

			try
			{
				// An exception here is reported and treated like a missing key, which ends Run
				// with null.
				extensionKey = Registry.LocalMachine.OpenSubKey(registryKeyPath);
			}
			catch (Exception exc)
			{
				MessageBox.Show(
					string.Format(
						CultureInfo.CurrentCulture,
						"Can not read extension information from the registry.\n{0}",
						exc.Message
					),
					"Error ...",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			}

			if (extensionKey == null)
			{
				return null;
			}

			int count = extensionKey.SubKeyCount;
			bool showUI = Boolean.Parse((string)extensionKey.GetValue("ShowUI", "False"));

			// For a new chart the dialog appears only when ShowUI is True; for an existing chart
			// it appears whenever subkeys exist.
			if (!showUI && newChart)
			{
				extensionKey.Close();
				return null;
			}

			if (count == 0)
			{
				extensionKey.Close();
				return null;
			}

			moreExtensions = (string)extensionKey.GetValue("AboutExtensions");
			moreReferences = (string)extensionKey.GetValue("AboutReferences");
			serviceUrl = (string)extensionKey.GetValue("ServiceUrl");
			checkForNew = Boolean.Parse((string)extensionKey.GetValue("CheckForNew", "True"));

			// A missing value reaches DateTime.Parse as null and throws; that throw, like a format
			// error, leaves the default in place.
			try
			{
				lastInfoFromService = 
					DateTime.Parse(
						(string)extensionKey.GetValue("LastInfoFromService"),
						CultureInfo.InvariantCulture
					);
			}
			catch
			{}

			// verColumn is matched against each item's Platform value and inserted into assembly
			// and class names by Column.
			string verColumn = DesignerWizard.ResolveDesignerName("DravoTec", componentType);

			// the registry key is closed by ExtensionsList
			ExtensionItem [] items = ExtensionsList(extensionKey, typeResolution, verColumn, newChart, count);

			// Badge drawn by OnExtensionsDrawItem beside items with IsNew set.
			imageNew = ChartDesignerHelpers.LoadBitmapResource("new.gif");

			this.extensions.Items.AddRange(items);

			cancelLabelLink.Visible = (newChart == false);

			// Cancelling returns before any registry write.
			if (this.ShowDialog() != DialogResult.OK)
			{
				return null;
			}

			imageNew.Dispose();

			// Items are copied back from the list because FinishedProc may have appended service
			// entries while the dialog was open.
			int ecCount = this.extensions.Items.Count;
			items = new ExtensionItem [ecCount];
			this.extensions.Items.CopyTo(items, 0);
			bool badReferences = false;
			bool notReferenced = false;
			IComponent [] extensionsToAdd = new IComponent [ecCount];
			int added = 0;

			foreach (ExtensionItem ei in items)
			{
				// Entries from the service always have IsInstalled false and are skipped here.
				if (!ei.IsUsed || !ei.IsInstalled)
				{
					continue;
				}

				IComponent component = null;

				try
				{
					AssemblyName designName = componentType.Assembly.GetName();
					AssemblyName assemblyName = new AssemblyName(Column(ei.AssemblyName, verColumn));

					string path = Path.GetDirectoryName(
						typeResolution.GetPathOfAssembly(designName)
					);
					string rsPath = Path.GetDirectoryName(
						typeResolution.GetPathOfAssembly(assemblyName)
					);

					// does the extension live beside the design time assembly?
					if (rsPath != null && path != rsPath)
					{
						badReferences = true;
					}

					// The project reference is added before the assembly is fetched, so the
					// extension's types resolve.
					typeResolution.ReferenceAssembly(assemblyName);

					Assembly assembly;

					try
					{
						assembly = typeResolution.GetAssembly(assemblyName);

						// References from the extension to other DravoTec assemblies are added to
						// the project as well.
						foreach (AssemblyName nm in assembly.GetReferencedAssemblies())
						{
							if (nm.Name.StartsWith("DravoTec."))
							{
								typeResolution.ReferenceAssembly(nm);
							}
						}
					}
					catch
					{
						// Fallback when the type resolution service cannot supply the assembly; if
						// this also throws, the outer catch reports the extension.
						assembly = Assembly.Load(assemblyName);
					}

					// For example, class name "Gauge" with column "WinForms" gives
					// "DravoTec.WinForms.Gauge". An unknown type or a non-IComponent result leaves
					// component null, and nothing is added.
					component = assembly.CreateInstance(
						Column(ei.ClassName, verColumn)
					) as IComponent;
				}
				catch (Exception exc)
				{
					MessageBox.Show(
						string.Format(
							CultureInfo.CurrentCulture,
							"Can not load extension: {0}\n{1}",
							ei.Name,
							exc.Message
						),
						"Error ...",
						MessageBoxButtons.OK,
						MessageBoxIcon.Error
					);
				}

				// Set for any ticked, installed item that was not referenced when the list was
				// built, even if loading failed.
				if (!ei.IsReferenced)
				{
					notReferenced = true;
				}

				if (component != null)
				{
					extensionsToAdd[added++] = component;
				}
			}

			// All items are passed, including service entries, so any item without a subkey gets
			// one.
			UpdateRegistry(registryKeyPath, items, newChart);

			// Trims the array to the number of components actually created.
			IComponent [] components = new IComponent [added];
			Array.Copy(extensionsToAdd, components, added);

			if (container != null)
			{
				foreach (IComponent component in components)
				{
					container.Add(component);
				}
			}

			if (badReferences || notReferenced)
			{
				WarnAboutReferenceProblem wrp = new WarnAboutReferenceProblem();
				wrp.ShowDialog();
			}

			return components;
		}

		/// <summary>
		/// Builds one item per subkey whose Platform contains the column and decides whether it is
		/// installed and referenced. It closes extensionKey itself, so the caller must not use the
		/// key afterwards.
		/// </summary>
		ExtensionItem [] ExtensionsList(
			RegistryKey extensionKey,
			ITypeResolutionService typeResolution,
			string column,
			bool newChart,
			int knownCount)
		{
			// prepare
			bool badReferences = ((string) extensionKey.GetValue("ReferenceProblem", string.Empty)).Contains(column);
			// Indexed up to knownCount, so SubKeyCount read by Run must match the number of names
			// returned here.
			string [] subKeys = extensionKey.GetSubKeyNames();
			ExtensionItem [] extensions = new ExtensionItem[knownCount];
			int count = 0;

			for (int i = 0; i < knownCount; i++)
			{
				RegistryKey key = extensionKey.OpenSubKey(subKeys[i]);
				ExtensionItem ei = new ExtensionItem();
				ei.Name = subKeys[i];
				ei.Description = (string) key.GetValue("Description");
				// Without an Assembly value, the subkey name serves as the assembly name.
				ei.AssemblyName = (string) key.GetValue("Assembly", subKeys[i]);
				ei.ClassName = (string) key.GetValue("ClassName");
				ei.MoreUrl = (string) key.GetValue("MoreUrl");
				// Saved Use flags are restored only for a new chart; when editing, every item
				// starts unticked.
				ei.IsUsed = newChart ? Boolean.Parse((string) key.GetValue("Use", "False")) : false;
				ei.IsNew = Boolean.Parse((string) key.GetValue("IsNew", "False"));
				ei.Icon = ToImage((byte []) key.GetValue("Icon"));
				ei.NewControl = Boolean.Parse((string) key.GetValue("NewControl", "False"));
				ei.Combinable = Boolean.Parse((string) key.GetValue("Combinable", "False"));
				// Matching is a substring test: the default "WinForms,WebForms" matches either
				// column.
				string platform = (string) key.GetValue("Platform", "WinForms,WebForms");
				key.Close();
				bool platformsMatch = (platform.IndexOf(column) >= 0);

				if (!platformsMatch)
				{
					continue;
				}

				AssemblyName aname = new AssemblyName(Column(ei.AssemblyName, column));
				Assembly refass = null;

				try
				{
					// A load failure on either path leaves refass null, so the item counts as not
					// installed.
					if (column == "WebForms")
					{
						refass = Assembly.Load(aname);
					}
					else
					{
						refass = typeResolution.GetAssembly(aname);
					}
				}
				catch
				{
				}

				// When editing and the ReferenceProblem value names this column, an item counts as
				// referenced only if the type resolution service knows its path. Otherwise both
				// flags follow whether the load succeeded.
				if (!newChart && badReferences)
				{
					string path = null;

					if (refass != null)
					{
						path = typeResolution.GetPathOfAssembly(refass.GetName());
						ei.IsInstalled = true;
					}

					ei.IsReferenced = (path != null);
				}
				else
				{
					ei.IsInstalled = ei.IsReferenced = (refass != null);
				}

				extensions[count++] = ei;
			}

			extensionKey.Close();

			// For example, 5 subkeys of which 3 match the platform give a new 3-element array.
			if (count >= knownCount)
			{
				return extensions;
			}

			knownCount = count;
			ExtensionItem [] subExtensions = new ExtensionItem[count];
			Array.Copy(extensions, subExtensions, knownCount);
			return subExtensions;
		}


		/// <summary>
		/// Reopens the key for writing, creates subkeys for items that lack one, stores Use only
		/// for new charts, and disposes icons, so items must not be drawn afterwards. If opening
		/// throws, nothing is written.
		/// </summary>
		void UpdateRegistry(string registryKeyPath, ExtensionItem [] extensions, bool newChart)
		{
			RegistryKey infoKey;
			RegistryKey key;

			try
			{
				infoKey = Registry.LocalMachine.OpenSubKey(registryKeyPath, true);
			}
			catch
			{
				return;
			}

			foreach (ExtensionItem item in extensions)
			{
				key = infoKey.OpenSubKey(item.Name, true);

				if (key == null)
				{
					key = infoKey.CreateSubKey(item.Name);
					WriteToRegistry(key, "Name", item.Name);
					WriteToRegistry(key, "Description", item.Description);
					WriteToRegistry(key, "Assembly", item.AssemblyName);
					WriteToRegistry(key, "ClassName", item.ClassName);
					WriteToRegistry(key, "MoreUrl", item.MoreUrl);
					WriteToRegistry(key, "Icon", ToBytes(item.Icon));
					WriteToRegistry(key, "InNew", false);
				}

				if (newChart)
				{
					WriteToRegistry(key, "Use", item.IsUsed.ToString());
				}

				key.Close();

				if (item.Icon != null)
				{
					item.Icon.Dispose();
				}
			}

			// Written with the invariant culture to match the parse in Run.
			WriteToRegistry(
				infoKey,
				"LastInfoFromService",
				lastInfoFromService.ToString(
					CultureInfo.InvariantCulture
				)
			);
			infoKey.Close();
		}

		/// <summary>
		/// Decodes base64 icon text from the service; null input or bad data gives null.
		/// </summary>
		Bitmap ToImage(string imageInBase64)
		{
			if (imageInBase64 != null)
			{
				try
				{
					byte [] bytes = Convert.FromBase64String(imageInBase64);
					return ToImage(bytes);
				}
				catch
				{
					return null;
				}
			}
			
			return null;
		}

		/// <summary>
		/// Encodes the icon as PNG for the registry; null input or a failure gives null.
		/// </summary>
		byte [] ToBytes(Bitmap bitmap)
		{
			if (bitmap != null)
			{
				try
				{
					Stream stream = new
						MemoryStream();
					bitmap.Save(stream, ImageFormat.Png);
					stream.Flush();
					byte [] data = new byte [stream.Length];
					stream.Position = 0;
					stream.Read(data, 0, data.Length);
					stream.Close();
					return data;
				}
				catch
				{
					return null;
				}
			}

			return null;
		}

		/// <summary>
		/// Decodes icon bytes from the registry; null input or bytes that are not an image give
		/// null.
		/// </summary>
		Bitmap ToImage(byte [] buffer)
		{
			if (buffer != null)
			{
				try
				{
					Stream stream = new MemoryStream(buffer, false);
					Bitmap bmp = new Bitmap(stream);
					stream.Close();
					return bmp;
				}
				catch
				{
					return null;
				}
			}
			
			return null;
		}

		/// <summary>
		/// For example, column "WinForms" and name "Extras" give "DravoTec.WinForms.Extras".
		/// </summary>
		string Column(string columnName, string column)
		{
			return string.Format(
				CultureInfo.InvariantCulture,
				"DravoTec.{0}.{1}",
				column,
				columnName
			);
		}

		/// <summary>
		/// Null text is skipped, and a denied write is ignored, so users without write access lose
		/// the update without notice.
		/// </summary>
		void WriteToRegistry(RegistryKey key, string name, string text)
		{
			if (text != null)
			{
				try
				{
					key.SetValue(name, text);
				}
				catch (UnauthorizedAccessException) {}
			}
		}

		/// <summary>
		/// Stored as "True" or "False", the form that Boolean.Parse reads back.
		/// </summary>
		void WriteToRegistry(RegistryKey key, string name, bool value)
		{
			try
			{
				key.SetValue(name, value.ToString());
			}
			catch (UnauthorizedAccessException) {}
		}

		void WriteToRegistry(RegistryKey key, string name, byte [] value)
		{
			if (value != null)
			{
				try
				{
					key.SetValue(name, value);
				}
				catch (UnauthorizedAccessException) {}
			}
		}

		void OnItemCheck(object sender, ItemCheckEventArgs e)
		{
			((ExtensionItem) extensions.Items[e.Index]).IsUsed = (e.NewValue == CheckState.Checked);
		}

		/// <summary>
		/// The selected row takes the panel's height (76 as designed); other rows get the default
		/// height plus 4.
		/// </summary>
		void OnExtensionsMeasureItem(object sender, MeasureItemEventArgs e)
		{
			if (measuringSelection)
			{
				e.ItemHeight = panelExtension.Height;
				return;
			}

			e.ItemHeight += 4;
		}

		/// <summary>
		/// Shows the new selection in the panel and resizes rows by re-inserting them, which is why
		/// the updating guard exists.
		/// </summary>
		void OnSelectionChanged(object sender, EventArgs e)
		{
			// cancel all events after the list was modified
			if (updating)
			{
				return;
			}

			int newIndex = extensions.SelectedIndex;

			// Re-insertion and the SelectedIndex assignment below raise this event again; the
			// updating flag and this check stop the recursion.
			if (newIndex == lastIndex)
			{
				return;
			}

			updating = true;
			extensions.BeginUpdate();
			current = (ExtensionItem) extensions.SelectedItem;

			// The click test uses the row's top-left corner sized like the check box, so a click
			// there toggles the item at once.
			if (current.IsInstalled)
			{
				// a click on the check box area toggles the extension
				Rectangle r = extensions.GetItemRectangle(newIndex);
				r.Width = extension.Width;
				r.Height = extension.Height;
				if (r.Contains(extensions.PointToClient(Control.MousePosition)))
				{
					UnuseAll(!current.IsUsed);
				}
			}

			// Parenting the panel to the list puts its location in list coordinates, which match
			// e.Bounds in OnExtensionsDrawItem.
			panelExtension.Parent = extensions;
			extension.Visible = current.IsInstalled;
			extension.Checked = current.IsUsed;
			labelTitle.Text = current.Name;
			labelDescription.Text = current.Description;
			linkNotReferenced.Visible = current.IsInstalled && !current.IsReferenced;
			labelNotInstalled.Visible = !current.IsInstalled;
			selectedImage.Image = current.Icon;

			// re-insert the selected item so that it gets the height of the panel
			measuringSelection = true;
			// Removing and inserting the item makes the list measure it again while
			// measuringSelection is true.
			extensions.Items.RemoveAt(newIndex);
			extensions.Items.Insert(newIndex, current);
			extensions.SelectedIndex = newIndex;
			measuringSelection = false;

			// The old selection is re-inserted with measuringSelection false, so it returns to
			// normal height.
			if (lastIndex != -1)
			{
				object ei = extensions.Items[lastIndex];
				extensions.Items.RemoveAt(lastIndex);
				extensions.Items.Insert(lastIndex, ei);
			}

			extensions.EndUpdate();
			lastIndex = newIndex;
			updating = false;
		}

		/// <summary>
		/// Paints non-selected rows: a flat check box for installed items, the name, and a "new"
		/// badge when IsNew is set.
		/// </summary>
		void OnExtensionsDrawItem(object sender, DrawItemEventArgs e)
		{
			if (updating)
			{
				return;
			}

			ExtensionItem ei = (ExtensionItem) extensions.Items[e.Index];

			// the selected item is shown by the panel
			if (ei == current)
			{
				panelExtension.Location = e.Bounds.Location;
				panelExtension.Width = e.Bounds.Width;
				panelExtension.Show();
				return;
			}

			// Rows in the selected state other than current are not painted.
			if ((e.State & DrawItemState.Selected) != 0)
			{
				return;
			}

			Brush brush = new SolidBrush(e.BackColor);
			e.Graphics.FillRectangle(brush, e.Bounds);
			brush.Dispose();

			Rectangle checkRect = e.Bounds;
			// Items that are not installed get no box, but the text is still offset by its width.
			checkRect.Size = SystemInformation.MenuCheckSize;

			if (ei.IsInstalled)
			{
				ButtonState buttonState = ButtonState.Flat;

				if (ei.IsUsed)
				{
					buttonState |= ButtonState.Checked;
				}

				ControlPaint.DrawCheckBox(e.Graphics, checkRect, buttonState);
			}

			// text
			Rectangle textRect = e.Bounds;
			brush = new SolidBrush(e.ForeColor);
			textRect.X += checkRect.Width + 2;

			StringFormat format =
				new StringFormat(StringFormat.GenericDefault);
			format.LineAlignment = StringAlignment.Center;
			format.Alignment = StringAlignment.Near;
			e.Graphics.DrawString(ei.Name, e.Font, brush, textRect, format);
			format.Dispose();
			brush.Dispose();

			// The badge follows the text and is centred vertically: Y=20, Bottom=40 and height 10
			// give (20+40-10)/2 = 25.
			if (imageNew != null && ei.IsNew)
			{
				SizeF sz = e.Graphics.MeasureString(ei.Name, e.Font);
				Size size = sz.ToSize();
				e.Graphics.DrawImageUnscaled(
					imageNew,
					textRect.X + size.Width,
					(e.Bounds.Y + e.Bounds.Bottom - imageNew.Height) / 2
				);
			}
		}

		/// <summary>
		/// Ticking a non-combinable item clears every other non-combinable item and repaints the
		/// list. Combinable items are never cleared here.
		/// </summary>
		private void UnuseAll(bool to)
		{
			if (to)
			{
				if (!current.Combinable)
				{
					foreach (ExtensionItem item in extensions.Items)
					{
						if (item.Combinable == false)
						{
							item.IsUsed = false;
						}
					}

					extensions.Refresh();
				}
			}
			current.IsUsed = to;
		}

		void OnExtensionChanged(object sender, EventArgs e)
		{
			// OnSelectionChanged sets extension.Checked while updating is true, so that change is
			// ignored here.
			if (current != null && updating == false)
			{
				UnuseAll(extension.Checked);
			}
		}

		void OnLinkClickedMore(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if (current != null)
			{
				ChartDesignerHelpers.NavigateToUrl(current.MoreUrl);
			}
		}

		void OnLinkClickedReferenceProblem(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if (current != null)
			{
				ChartDesignerHelpers.NavigateToUrl(moreReferences);
			}
		}

		void OnLinkClickedAbout(object sender, LinkLabelLinkClickedEventArgs e)
		{
			ChartDesignerHelpers.NavigateToUrl(moreExtensions);
		}

		/// <summary>
		/// Selects the first ticked item, or the first row.
		/// </summary>
		void OnLoad(object sender, EventArgs e)
		{
			int index = 0, selectedIndex = 0;

			foreach (ExtensionItem ei in extensions.Items)
			{
				if (!ei.IsUsed)
				{
					index++;
					continue;
				}

				selectedIndex = index;
				break;
			}

			if (this.extensions.Items.Count > 0)
			{
				this.extensions.SelectedIndex = selectedIndex;
			}
			// Also covers a selection that raised no change event; with an empty list, index -1
			// equals lastIndex and the call returns at once.
			OnSelectionChanged(this, EventArgs.Empty);

			if (checkForNew)
			{
				new Thread(new ThreadStart(WorkerProc)).Start();
			}
		}

		/// <summary>
		/// Handler for the OK link; Close with no arguments is the Form method.
		/// </summary>
		void Close(object sender, LinkLabelLinkClickedEventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		void CancelClose(object sender, LinkLabelLinkClickedEventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Runs on its own thread. Any exception, including BeginInvoke on a form already closed,
		/// is ignored, and the list keeps only the registry entries.
		/// </summary>
		void WorkerProc()
		{
			try
			{
				UpdateCallback method = new UpdateCallback(FinishedProc);
				WebService proxy = new WebService();

				proxy.Url = serviceUrl;
				availableExtensions = proxy.GetExtensionInfo(lastInfoFromService);

				if (availableExtensions != null)
				{
					BeginInvoke(method);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Appends service entries as new and not installed; their AssemblyName stays null.
		/// </summary>
		void FinishedProc()
		{
			foreach (ExtensionService.ExtensionInfo i in availableExtensions)
			{
				ExtensionItem ei = new ExtensionItem();
				ei.Name = i.name;
				ei.ClassName = i.className;
				ei.Description = i.description;
				ei.MoreUrl = i.moreUrl;
				ei.Icon = ToImage(i.uuCodedIcon);
				ei.Combinable = i.combinable;
				ei.NewControl = i.newControl;
				ei.IsNew = true;
				ei.IsReferenced = false;
				ei.IsInstalled = false;
				extensions.Items.Add(ei);
			}

			// means success we can store the time in the registry
			lastInfoFromService = DateTime.UtcNow;
			availableExtensions = null;
		}

		/// <summary>
		/// ShadowedForm uses this font for the caption, here the bold title font of the panel.
		/// </summary>
		protected override Font CaptionFont
		{
			get {return labelTitle.Font;}
		}

		#region -= private components code =-
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.ListBox extensions;
		private System.Windows.Forms.Panel panelExtension;
		private System.Windows.Forms.Label labelDescription;
		private System.Windows.Forms.LinkLabel linkMore;
		private System.Windows.Forms.CheckBox extension;
		private System.Windows.Forms.Label labelTitle;
		private System.Windows.Forms.LinkLabel linkNotReferenced;
		private System.Windows.Forms.Label title;
		private System.Windows.Forms.LinkLabel linkLabelAbout;
		private System.Windows.Forms.PictureBox selectedImage;
		private System.Windows.Forms.Label labelNotInstalled;

		private System.Windows.Forms.LinkLabel okLabelLink;
		private System.Windows.Forms.LinkLabel cancelLabelLink;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.cancelLabelLink = new System.Windows.Forms.LinkLabel();
			this.title = new System.Windows.Forms.Label();
			this.linkLabelAbout = new System.Windows.Forms.LinkLabel();
			this.extensions = new System.Windows.Forms.ListBox();
			this.panelExtension = new System.Windows.Forms.Panel();
			this.selectedImage = new System.Windows.Forms.PictureBox();
			this.linkNotReferenced = new System.Windows.Forms.LinkLabel();
			this.labelTitle = new System.Windows.Forms.Label();
			this.extension = new System.Windows.Forms.CheckBox();
			this.linkMore = new System.Windows.Forms.LinkLabel();
			this.labelDescription = new System.Windows.Forms.Label();
			this.labelNotInstalled = new System.Windows.Forms.Label();
			this.okLabelLink = new System.Windows.Forms.LinkLabel();
			this.panelExtension.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.selectedImage)).BeginInit();
			this.SuspendLayout();
			// 
			// cancelLabelLink
			// 
			this.cancelLabelLink.AutoSize = true;
			this.cancelLabelLink.BackColor = System.Drawing.Color.Transparent;
			this.cancelLabelLink.LinkArea = new System.Windows.Forms.LinkArea(0, 7);
			this.cancelLabelLink.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.cancelLabelLink.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(123)))), ((int)(((byte)(219)))));
			this.cancelLabelLink.Location = new System.Drawing.Point(500, 268);
			this.cancelLabelLink.Name = "m_linkLabelCancel";
			this.cancelLabelLink.Size = new System.Drawing.Size(35, 13);
			this.cancelLabelLink.TabIndex = 4;
			this.cancelLabelLink.TabStop = true;
			this.cancelLabelLink.Text = "&Cancel";
			this.cancelLabelLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.CancelClose);
			// 
			// title
			// 
			this.title.AutoSize = true;
			this.title.BackColor = System.Drawing.Color.Transparent;
			this.title.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.title.Location = new System.Drawing.Point(13, 13);
			this.title.Name = "label1";
			this.title.Size = new System.Drawing.Size(254, 19);
			this.title.TabIndex = 0;
			this.title.Text = "Available DravoTec  Extensions";
			// 
			// linkLabelAbout
			// 
			this.linkLabelAbout.AutoSize = true;
			this.linkLabelAbout.BackColor = System.Drawing.Color.Transparent;
			this.linkLabelAbout.LinkArea = new System.Windows.Forms.LinkArea(0, 25);
			this.linkLabelAbout.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(123)))), ((int)(((byte)(219)))));
			this.linkLabelAbout.Location = new System.Drawing.Point(430, 18);
			this.linkLabelAbout.Name = "linkLabel1";
			this.linkLabelAbout.Size = new System.Drawing.Size(132, 13);
			this.linkLabelAbout.TabIndex = 2;
			this.linkLabelAbout.TabStop = true;
			this.linkLabelAbout.Text = "About DravoTec Extensions";
			this.linkLabelAbout.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnLinkClickedAbout);
			// 
			// extensions
			// 
			this.extensions.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.extensions.FormattingEnabled = true;
			this.extensions.IntegralHeight = false;
			this.extensions.Location = new System.Drawing.Point(15, 39);
			this.extensions.Name = "m_extensionList";
			this.extensions.Size = new System.Drawing.Size(552, 218);
			this.extensions.TabIndex = 1;
			this.extensions.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.OnExtensionsDrawItem);
			this.extensions.SelectedIndexChanged += new System.EventHandler(this.OnSelectionChanged);
			this.extensions.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.OnExtensionsMeasureItem);
			// 
			// panelExtension
			// 
			this.panelExtension.BackColor = System.Drawing.SystemColors.Highlight;
			this.panelExtension.Controls.Add(this.selectedImage);
			this.panelExtension.Controls.Add(this.linkNotReferenced);
			this.panelExtension.Controls.Add(this.labelTitle);
			this.panelExtension.Controls.Add(this.extension);
			this.panelExtension.Controls.Add(this.linkMore);
			this.panelExtension.Controls.Add(this.labelDescription);
			this.panelExtension.Controls.Add(this.labelNotInstalled);
			this.panelExtension.ForeColor = System.Drawing.SystemColors.HighlightText;
			this.panelExtension.Location = new System.Drawing.Point(14, 129);
			this.panelExtension.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
			this.panelExtension.Name = "m_panelSelection";
			this.panelExtension.Size = new System.Drawing.Size(553, 76);
			this.panelExtension.TabIndex = 6;
			this.panelExtension.Visible = false;
			// 
			// selectedImage
			// 
			this.selectedImage.Location = new System.Drawing.Point(6, 20);
			this.selectedImage.Name = "m_imageSelected";
			this.selectedImage.Size = new System.Drawing.Size(48, 48);
			this.selectedImage.TabIndex = 6;
			this.selectedImage.TabStop = false;
			// 
			// linkNotReferenced
			// 
			this.linkNotReferenced.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right))));
			this.linkNotReferenced.LinkArea = new System.Windows.Forms.LinkArea(0, 21);
			this.linkNotReferenced.LinkColor = System.Drawing.SystemColors.HighlightText;
			this.linkNotReferenced.Location = new System.Drawing.Point(492, 4);
			this.linkNotReferenced.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.linkNotReferenced.Name = "m_linkNotReferenced";
			this.linkNotReferenced.Size = new System.Drawing.Size(61, 29);
			this.linkNotReferenced.TabIndex = 3;
			this.linkNotReferenced.TabStop = true;
			this.linkNotReferenced.Text = "Reference Problem ...";
			this.linkNotReferenced.Visible = false;
			this.linkNotReferenced.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnLinkClickedReferenceProblem);
			// 
			// labelTitle
			// 
			this.labelTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.labelTitle.AutoSize = true;
			this.labelTitle.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelTitle.Location = new System.Drawing.Point(17, 1);
			this.labelTitle.Margin = new System.Windows.Forms.Padding(1, 3, 3, 3);
			this.labelTitle.Name = "m_labelTitle";
			this.labelTitle.Size = new System.Drawing.Size(28, 13);
			this.labelTitle.TabIndex = 1;
			this.labelTitle.Text = "Title";
			// 
			// extension
			// 
			this.extension.AutoSize = true;
			this.extension.Location = new System.Drawing.Point(1, 1);
			this.extension.Margin = new System.Windows.Forms.Padding(3, 3, 1, 1);
			this.extension.Name = "m_checkBoxUse";
			this.extension.Size = new System.Drawing.Size(15, 14);
			this.extension.TabIndex = 0;
			this.extension.CheckedChanged += new System.EventHandler(this.OnExtensionChanged);
			// 
			// linkMore
			// 
			this.linkMore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.linkMore.AutoSize = true;
			this.linkMore.LinkArea = new System.Windows.Forms.LinkArea(0, 8);
			this.linkMore.LinkColor = System.Drawing.SystemColors.HighlightText;
			this.linkMore.Location = new System.Drawing.Point(492, 57);
			this.linkMore.Name = "m_linkMore";
			this.linkMore.Size = new System.Drawing.Size(42, 13);
			this.linkMore.TabIndex = 4;
			this.linkMore.TabStop = true;
			this.linkMore.Text = "More ...";
			this.linkMore.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnLinkClickedMore);
			// 
			// labelDescription
			// 
			this.labelDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.labelDescription.Location = new System.Drawing.Point(61, 21);
			this.labelDescription.Margin = new System.Windows.Forms.Padding(3, 2, 1, 3);
			this.labelDescription.Name = "m_labelDescription";
			this.labelDescription.Size = new System.Drawing.Size(424, 52);
			this.labelDescription.TabIndex = 2;
			this.labelDescription.Text = "Description";
			// 
			// labelNotInstalled
			// 
			this.labelNotInstalled.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.labelNotInstalled.Location = new System.Drawing.Point(492, 4);
			this.labelNotInstalled.Name = "m_labelNotInstalled";
			this.labelNotInstalled.Size = new System.Drawing.Size(55, 29);
			this.labelNotInstalled.TabIndex = 7;
			this.labelNotInstalled.Text = "Not Installed";
			// 
			// okLabelLink
			// 
			this.okLabelLink.AutoSize = true;
			this.okLabelLink.BackColor = System.Drawing.Color.Transparent;
			this.okLabelLink.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.okLabelLink.LinkArea = new System.Windows.Forms.LinkArea(0, 6);
			this.okLabelLink.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.okLabelLink.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(123)))), ((int)(((byte)(219)))));
			this.okLabelLink.Location = new System.Drawing.Point(548, 268);
			this.okLabelLink.Name = "m_linkLabelOk";
			this.okLabelLink.Size = new System.Drawing.Size(21, 15);
			this.okLabelLink.TabIndex = 5;
			this.okLabelLink.TabStop = true;
			this.okLabelLink.Text = "&OK";
			this.okLabelLink.UseCompatibleTextRendering = true;
			this.okLabelLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.Close);
			// 
			// ExtensionManager
			// 
			this.AcceptButton = this.okLabelLink;
			this.CancelButton = this.cancelLabelLink;
			this.ClientSize = new System.Drawing.Size(586, 323);
			this.Controls.Add(this.cancelLabelLink);
			this.Controls.Add(this.okLabelLink);
			this.Controls.Add(this.linkLabelAbout);
			this.Controls.Add(this.panelExtension);
			this.Controls.Add(this.extensions);
			this.Controls.Add(this.title);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExtensionManager";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "DravoTec Extension Manager";
			this.Load += new System.EventHandler(this.OnLoad);
			this.panelExtension.ResumeLayout(false);
			this.panelExtension.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.selectedImage)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#endregion
	}
}
