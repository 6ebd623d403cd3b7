/*
 * Shows a fixed-size, topmost modal window that hosts this control and lists the distinct variant
 * assignments, as returned by DistinctDatabaseId, in a grid. Pressing the mouse on a cell in
 * column 1 puts that cell into editing and toggles its checkbox. The OK and Cancel buttons set
 * UserResult and close the window, and the optional edit-mode checkbox disables the grid. After
 * the dialog returns, callers read UserResult and EditMode, and reading Assignments writes the
 * grid rows' state back into the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
using System.Windows.Input;

namespace SingleFeeder
{
	public partial class UCVariantExportSelection : System.Windows.Controls.UserControl
	{
		public Dictionary<int, List<DOCXVariantAssignment>> Assignments
		{
			get
			{
				// Every read passes the grid's current rows to ApplyEnableStateToAllComments
				// before the dictionary is returned, so a read made after the dialog closes
				// reflects the final checkbox choices.
				assignments.ApplyEnableStateToAllComments(gridVariants.Items.OfType<DOCXVariantAssignment>());
				return assignments;
			}
		}
		
		public bool UserResult { get; private set; }
		public bool EditMode { get; private set; }

		private System.Windows.Window window;
		private Dictionary<int, List<DOCXVariantAssignment>> assignments;

		public static UCVariantExportSelection ShowDialog(Dictionary<int, List<DOCXVariantAssignment>> assignments, bool allowEditMode)
		{
			// The caller's override cursor is cleared so the normal cursor shows inside the
			// dialog, and it is put back afterwards only if one had been set.
			var cursor = System.Windows.Input.Mouse.OverrideCursor;
			System.Windows.Input.Mouse.OverrideCursor = null;
			// The window is 600 tall when the edit-mode group is shown and 400 tall otherwise.
			System.Windows.Window window = new Window { Width = 500, Height = allowEditMode ? 600 : 400, ResizeMode = ResizeMode.NoResize, Topmost = true, Icon = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri("pack://application:,,,/SharedControls;component/Images/Logo.ico")), Title = SharedTextResources.UCVariantExportSelection_WindowTitle };
			UCVariantExportSelection UCBeginSpellCheck = new UCVariantExportSelection(window, assignments, allowEditMode);
			window.Content = UCBeginSpellCheck;
			// This call blocks until btnClick closes the window, so UserResult and EditMode on the
			// returned control hold the user's final choice.
			window.ShowDialog();
			if (cursor != null)
			{
				System.Windows.Input.Mouse.OverrideCursor = cursor;
			}
			return UCBeginSpellCheck;
		}

		private IHelperFunctions helper = SF_Resolver.Resolve<IHelperFunctions>();

		private UCVariantExportSelection(System.Windows.Window window, Dictionary<int, List<DOCXVariantAssignment>> assignments, bool allowEditMode)
		{
			this.window = window;
			this.assignments = assignments;
			InitializeComponent();

			// The handler is attached before ItemsSource is set, so it also sees the container
			// generation caused by binding the rows.
			gridVariants.ItemContainerGenerator.StatusChanged += new EventHandler(gridVariants_GeneratorStatusChanged);
			gridVariants.ItemsSource = new System.Collections.ObjectModel.ObservableCollection<DOCXVariantAssignment>(assignments.DistinctDatabaseId());
			grpEditMode.Visibility = allowEditMode ? Visibility.Visible : Visibility.Collapsed;
			if (!allowEditMode)
			{
				EditModeHint.Text = string.Empty;
				EditModeHint.FontSize = 0.5;
			}
		}

		void gridVariants_GeneratorStatusChanged(object sender, EventArgs e)
		{
			System.Windows.Controls.ItemContainerGenerator generator = sender as System.Windows.Controls.ItemContainerGenerator;
			// Status changes can arrive many times, and cells are wired only once the row
			// containers exist.
			if (generator != null && generator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
			{
				int idx = 0;
				DataGridCell cell;
				// Column 1 cells are visited from row 0 upward, and the loop stops at the first
				// row for which GetCell returns null.
				while ((cell = helper.GetCell(gridVariants, idx++, 1, false)) != null)
				{
					// A null Tag marks a cell that has not been wired yet, so a later status
					// change never adds the handler twice; the Tag keeps the cell's content for
					// cell_MouseClick to read as the checkbox.
					if (cell.Tag == null)
					{
						cell.PreviewMouseDown += cell_MouseClick;
						cell.Tag = cell.Content;
					}
				}
			}
		}

		private void cell_MouseClick(object sender, MouseButtonEventArgs e)
		{
			var cell = sender as DataGridCell;
			if (cell != null && !cell.IsEditing)
			{
				cell.IsEditing = true;
			}
			var checkbox = cell.Tag as System.Windows.Controls.CheckBox;
			if (checkbox != null)
			{
				// The click toggles the checkbox only when it is not focused, and the checkbox is
				// then focused, so the next press on the same cell skips this toggle.
				if (!checkbox.IsFocused)
				{
					checkbox.IsChecked = !(checkbox.IsChecked.Value);
				}
				checkbox.Focus();
			}
		}

		/// <summary>
		/// click event of ok and cancel buttons
		/// </summary>
		private void btnClick(object sender, RoutedEventArgs e)
		{
			// Any sender other than btnOk, such as Cancel, gives false.
			UserResult = sender.Equals(btnOk);
			window.Close();
		}

		private void cbEditMode_Changed(object sender, RoutedEventArgs e)
		{
			EditMode = cbEditMode.IsChecked.GetValueOrDefault();
			// While edit mode is on, the grid is disabled and OK gets focus.
			gridVariants.IsEnabled = !EditMode;
			if (EditMode)
			{
				btnOk.Focus();
			}
		}
	}
}
