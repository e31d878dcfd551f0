using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using SMath.Controls;
using SMath.Manager;
using SMath.Drawing;
using PieChartRegion.Settings;

using WriterManager;

namespace PieChartRegion
{
	/// <summary>
	/// Loader class that allows you to add region in the program menu and implements data transfer to the clipboard.
	/// </summary>
	public class Implementer :
		IPluginCustomRegion
	{
		MenuButton[] menuButtons;
		DragAndDropFileType[] dragAndDropFileTypes;

		/// <summary>
		/// Return the items added to the main menu
		/// </summary>
		/// <param name="sessionProfile">Information on the current session</param>
		/// <returns>Menu items</returns>
		public MenuButton[] GetMenuItems(SessionProfile sessionProfile) {
			MenuButton mainMi = new MenuButton(sessionProfile.CurrentLanguage.StringsGUI[151]); // Insert
			MenuButton mi = new MenuButton("Pie / doughnut", new ButtonAction(AddRegion));
			mi.Behavior = MenuButtonBehavior.CloseAfterClick;
			mi.Icon = SMath.Drawing.Graphics.Specifics.BitmapFromNativeImage<Bitmap>(Resources.menu);
			mainMi.AppendChild(mi);
			return new MenuButton[] { mainMi };
		}

		/// <summary>
		/// Creates a new region ready to be used
		/// </summary>
		/// <param name="sessionProfile">Profile of the current session</param>
		/// <returns>Newly created instance of region</returns>
		public RegionBase CreateNew(SessionProfile sessionProfile) {
			return new PieChartRegion(sessionProfile);
		}

		/// <summary>
		/// Return the items added to the context menu
		/// </summary>
		/// <param name="context">Contain the command</param>
		/// <returns>Menu items</returns>
		public MenuButton[] GetContextMenuItems(MenuContext context) {
			// Only the first selected region is used, and it is cast directly to PieChartRegion.
			PieChartRegion reg = (PieChartRegion)context.CurrentRegions[0];

			// Error handling
			if (reg.ErrorId != -1)
				return new MenuButton[] { };

			MenuButton mi = new MenuButton("Settings...", delegate(MenuButtonArgs e)
				{
					PieChartCanvas canvas = reg.GetCanvas();
					FormSettings dlg = new FormSettings(canvas);
					dlg.StartPosition = FormStartPosition.CenterParent;
					// A history snapshot is taken before the dialog opens. On cancel it is applied
					// to undo changes the dialog made; on OK a new history step is recorded
					// instead.
					var step = reg.GetHistoryStep();

					// The dialog opens on the tab of the focused element. These are checked in
					// this order, so the first match wins.
					if (canvas.ChartLegend.Focused) dlg.SelectTab(3);
					else if (canvas.ChartHeader.Focused) dlg.SelectTab(4);
					else if (canvas.ChartFooter.Focused) dlg.SelectTab(5);
					else if (canvas.InnerLabels.Focused) dlg.SelectTab(6);
					else if (canvas.OuterLabels.Focused) dlg.SelectTab(7);

					if (dlg.ShowDialog() == DialogResult.OK)
						reg.CreateHistoryStep("SettingsDialog");
					else
						step.Apply(reg);
					dlg.Dispose();
				});

			// When no chart element is focused, the menu offers export and settings. Otherwise it
			// offers text-editing items.
			if (!reg.ObjectsFocused)
			{
				MenuButton miExport = new MenuButton(context.SessionProfile.CurrentLanguage.StringsGUI[76]);
				miExport.AppendChild("Save as...", new ButtonAction(Export));
				miExport.AppendChild("Copy to clipboard", new ButtonAction(CopyToClipBoard));
				// The filter belongs to the first child, "Save as...".
				miExport.Children[0].SaveFileFilter = "Image files (*.png;*.bmp;*.gif;*.jpg)|*.png;*.bmp;*.gif;*.jpg";
				return new MenuButton[] { miExport, new MenuButton("-"), mi };
			}
			else 
			{
				if (reg.WriterArea != null && reg.WriterArea.Focused)
				{
					MenuButton miTextSetting = new MenuButton("Text settings...", delegate(MenuButtonArgs e)
					{
						// if the text box contains anything selected, the toolbar will affect those objects. if not, the new text strings will be affected.
						// so if the text box didn't have any selection before this code runs, select all and run the code and resotre the selection
						// else if it has selection already, keep the selection and run the formatting code.
						if (!reg.WriterArea.Focused)
							reg.WriterArea.SelectAll();

						// One toolbar is shared globally. It is attached to this text area only
						// when it is hidden.
						if (GlobalEnvironment.Toolbar == null) GlobalEnvironment.Toolbar = new FormToolbar(reg.WriterArea);
						if (GlobalEnvironment.Toolbar.Visible == false)
						{
							GlobalEnvironment.Toolbar.SetWriterArea(reg.WriterArea);
							GlobalEnvironment.Toolbar.Show();
						}

						if (!reg.WriterArea.Focused)
							reg.WriterArea.SelectNone();
					});
					// The item is disabled while the shared toolbar is already shown.
					miTextSetting.Enabled = (GlobalEnvironment.Toolbar == null || GlobalEnvironment.Toolbar.Visible == false);

					if (reg.WriterArea.IsMathSelected())
					{
						MenuButton miMathEdit = new MenuButton("Edit math", delegate(MenuButtonArgs e) { reg.WriterArea.ChangeMathDialog(); });
						return miTextSetting.Visible ? new MenuButton[] { miMathEdit, new MenuButton("-"), miTextSetting } : new MenuButton[] { miMathEdit };
					}
					else if (reg.WriterArea.IsFieldSelected())
					{
						MenuButton miFieldEdit = new MenuButton("Edit field", delegate(MenuButtonArgs e) { reg.WriterArea.ChangeFieldDialog(); });
						MenuButton miFieldUpdate = new MenuButton("Update", delegate(MenuButtonArgs e) { reg.WriterArea.UpdateFields(); });
						miFieldUpdate.Enabled = reg.WriterArea.IsFieldSelectedUpdatable();
						MenuButton miFieldStatic = new MenuButton("Make it static", delegate(MenuButtonArgs e) { reg.WriterArea.FieldToGlyphs(); });
						return miTextSetting.Visible ? new MenuButton[] { miFieldEdit, miFieldUpdate, miFieldStatic, new MenuButton("-"), miTextSetting } : new MenuButton[] { miFieldEdit, miFieldUpdate, miFieldStatic };
					}
					else if (reg.WriterArea.IsLinkSelected())
					{
						MenuButton miLinkEdit = new MenuButton("Edit hyperlink", delegate(MenuButtonArgs e) { reg.WriterArea.ChangeHyperlinkDialog(); });
						return miTextSetting.Visible ? new MenuButton[] { miLinkEdit, new MenuButton("-"), miTextSetting } : new MenuButton[] { miLinkEdit };
					}
					else
						return new MenuButton[] { miTextSetting };
				}
				return new MenuButton[] { mi };
			}
		}

		/// <summary>
		/// Get the XML tag name for which the data are loaded
		/// </summary>
		/// <remarks>If is null or empty will not be called "ReadXml"</remarks>
		public string TagName {
			get { return "piechart"; }
		}

		/// <summary>
		/// Get the items to be added in the menu
		/// </summary>
		public MenuButton[] MenuItems {
			get { return menuButtons; }
		}

		/// <summary>
		/// Get the supported drag and drop file types. If not implemented, return a void array
		/// </summary>
		public DragAndDropFileType[] DragAndDropFileTypes {
			get { return dragAndDropFileTypes; }
		}

		/// <summary>
		/// Gets list of supported clipboard's formats for exchange
		/// </summary>
		public string[] SupportedClipboardFormats {
			get { return new string[] {}; }
		}

		/// <summary>
		/// Get the type of the region managed by this plug-in
		/// </summary>
		public Type RegionType {
			get { return typeof(PieChartRegion); }
		}


		/// <summary>
		/// Run after the creation of the classes
		/// </summary>
		public void Initialize() {
			// This is an empty array rather than null, so DragAndDropFileTypes has a value after
			// Initialize.
			dragAndDropFileTypes = new DragAndDropFileType[] { };
			Tools.Init();
		}


		/// <summary>
		/// Call before freeing the object
		/// </summary>
		public void Dispose() {
		}


		/// <summary>
		/// Export image
		/// </summary>
		/// <param name="args"></param>
		void Export(MenuButtonArgs args)
		{
			PieChartRegion pieRegion = (PieChartRegion)args.CurrentRegion;

			try
			{
				// The extension is lowercased. Any unlisted extension, including none, is saved as
				// PNG.
				string extension = Path.GetExtension(args.DialogPath).ToLower();
				using(Image img = pieRegion.DrawToBitmap().Unwrap<Bitmap>())
				switch(extension)
				{
					default:
						img.Save(args.DialogPath, ImageFormat.Png);
						break;
					case ".bmp":
						img.Save(args.DialogPath, ImageFormat.Bmp);
						break;
					case ".gif":
						img.Save(args.DialogPath, ImageFormat.Gif);
						break;
					case ".jpg":
						img.Save(args.DialogPath, ImageFormat.Jpeg);
						break;
				}

				pieRegion.ChangeStatus("Image exported successfully.");
			}
			catch(Exception e)
			{
				// Failures are reported through the region status instead of being rethrown.
				pieRegion.ChangeStatus(string.Format("Export failed: {0}.", e.Message));
			}
		}

		/// <summary>
		/// Copy the contents to clipboard
		/// </summary>
		/// <param name="args"></param>
		void CopyToClipBoard(MenuButtonArgs args) {
			RegionBase region = (PieChartRegion)args.CurrentRegion;
			Image img = region.DrawToBitmap().Unwrap<Bitmap>();
			DataObject clipboardData = new DataObject();
			clipboardData.SetImage(img);
			// Passing true keeps the image on the clipboard after the program exits.
			Clipboard.SetDataObject(clipboardData, true);
			region.ChangeStatus("Data sent to clipboard (image).");
		}

		/// <summary>
		/// Add the region
		/// </summary>
		/// <param name="args"></param>
		void AddRegion(MenuButtonArgs args) {
			args.CurrentRegion = new PieChartRegion(args.SessionProfile);
		}
	}
}
