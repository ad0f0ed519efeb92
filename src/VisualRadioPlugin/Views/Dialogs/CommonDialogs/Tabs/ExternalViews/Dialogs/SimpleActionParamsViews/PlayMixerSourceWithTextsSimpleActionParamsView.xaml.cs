/*
 * Code-behind for the action parameters view that mirrors a text box's caret position into its
 * view model and opens the insert-text button's context menu beside the clicked button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.ExternalViewModels.Dialogs.SimpleActionViewModels.ActionParamsViewModels;

namespace VisualRadioPlugin.Views.Dialogs.CommonDialogs.Tabs.ExternalViews.Dialogs.SimpleActionParamsViews
{
	public partial class PlayMixerSourceWithTextsSimpleActionParamsView 
	{

		public PlayMixerSourceWithTextsSimpleActionParamsView( )
		{
			this.InitializeComponent( );
		}


		private void TextBoxBase_OnSelectionChanged(object sender, RoutedEventArgs e)
		{
			var text_box = sender as TextBox;
			// The handler returns without doing anything when the sender is not a TextBox or the
			// DataContext is not the expected view model.
			if ( text_box == null )
			{
				return;
			}

			var view_model = this.DataContext as PlayMixerSourceWithTextsSimpleActionParamsViewModel;
			if ( view_model == null )
			{
				return;
			}

			// With no text selected, SelectionStart is the caret index. For example, a caret after
			// five characters stores 5.
			view_model.SelectedTextSelectionStart = text_box.SelectionStart;
		}

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // If no context menu is assigned to the button, there is nothing to open.
            if (this.InsertTextButton.ContextMenu == null){
                return;
            }

            this.InsertTextButton.ContextMenu.Placement = PlacementMode.Right;
            this.InsertTextButton.ContextMenu.PlacementTarget = sender as Button;
            // A ContextMenu is not part of the visual tree and does not inherit DataContext, so it
            // is copied here for the menu's bindings to resolve against this view's model.
            this.InsertTextButton.ContextMenu.DataContext = this.DataContext;
            this.InsertTextButton.ContextMenu.IsOpen = true;
        }
    }
}
