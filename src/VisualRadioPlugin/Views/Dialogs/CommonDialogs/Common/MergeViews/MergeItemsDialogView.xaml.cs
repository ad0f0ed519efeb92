/*
 * Code-behind for the merge items dialog view. Its constructor passes null to the base constructor
 * and then loads the XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace VisualRadioPlugin.Views.Dialogs.CommonDialogs.Common.MergeViews
{
    public partial class MergeItemsDialogView 
    {
        public MergeItemsDialogView()
            :base( null )
        {
            this.InitializeComponent( );
        }
    }
}
