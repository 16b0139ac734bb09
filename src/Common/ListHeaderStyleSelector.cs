/*
 * Chooses the group header style for a grouped list. Groups whose first item is a picture get
 * PictureContainerStyle; everything else gets MovieContainerStyle.
 */
using GartaVia.Models.DataBase;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace GartaVia.Common
{
    public class ListHeaderStyleSelector : StyleSelector
    {
        public Style MovieContainerStyle { get; set; }
        public Style PictureContainerStyle { get; set; }

        public override Style SelectStyle(
          object item, DependencyObject container)
        {
            // 写真の場合は明示的にPictureContainerStyle（見出しの薄い幅狭）を利用する
            // 動画とExifつきの写真の日にち被りは想定しない…
            var view = item as CollectionViewGroup;
            // Only the first item of the group decides the style. A non-group item or an empty
            // group falls through to MovieContainerStyle.
            if (view != null && view.Items.Count > 0 && (view.Items[0] as FileData).FileType == (int)FileType.PICTURE)
            {
                return PictureContainerStyle;
            }
            return MovieContainerStyle;
        }
    }
}
