/*
 * Highlights the selected group header in the file list box by caching, for each Expander found in
 * the list's visual tree, the Expander plus its descendant TextBlocks and category images. The
 * cache is built lazily on header selection and rebuilt on list size changes, while category or
 * item changes drop it so the next header selection rescans the tree. Once the DataContext becomes
 * a MainWindowViewModel, its events are wired to the handlers here. Deletion from the context menu
 * or the shortcut goes through one confirmation dialog that clears the native player's playlist
 * before the view model deletes the files. Minimizing the window closes an owned full-screen
 * player window after handing the player back.
 */
using GartaVia.Common;
using GartaVia.Models.DataBase;
using GartaVia.Player;
using GartaVia.ViewModels;
using GartaVia.Views;
using GartaVia.Views.UserControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GartaVia
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        //ListBoxのExpanderのTreeをキャッシュしておくListを作る
        private List<ElementHolder> elements = new List<ElementHolder>();

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Restores every cached group to its unselected look: a light gray Expander, gray text
        /// (white inside a Canvas), and the unselected category image shown instead of the selected
        /// one. A null or empty cache makes this a no-op, which is the state right after a category
        /// or item change.
        /// </summary>
        private void ResetAllExpanderBackground()
        {
            if (elements == null || elements.Count < 1)
            {
                return;
            }

            foreach (ElementHolder holder in elements)
            {
                foreach (DependencyObject element in holder.uielements)
                {
                    if (element is Expander)
                    {
                        Expander expander = (Expander)element;
                        expander.Background = new SolidColorBrush(Colors.LightGray);
                    }
                    else if (element is TextBlock)
                    {
                        TextBlock textblock = (TextBlock) element;

                        //iconの中とそうじゃない所で色を変える処理
                        string resourceName = "TextGrayBrush";
                        if (textblock.Parent is Canvas)
                        {
                            resourceName = "WhiteBrush";
                        }
                        textblock.Foreground = (SolidColorBrush)FindResource(resourceName);
                    }
                    else if (element is Image)
                    {
                        Image image = (Image) element;
                        if (image.Name == "category_selected")
                        {
                            image.Visibility = Visibility.Hidden;
                        }
                        else if(image.Name == "category_unselected")
                        {
                            image.Visibility = Visibility.Visible;
                        } 
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the cache if it was dropped or empty, resets all groups, then paints only the
        /// first cached group whose RNO and date both equal the selected data's. For example, data
        /// with RNONumber 3 matches only holders built from Expanders tagged with RNONumber 3 and
        /// the same RecDateForSort.
        /// </summary>
        private void OnHeaderSelected(FileData data)
        {
            if (elements == null || elements.Count < 1)
            {
                elements = new List<ElementHolder>();
                MakeElementCache(FileListBox);
                // If the rescan still finds no Expander, the method returns without resetting any
                // colors.
                if (elements == null || elements.Count < 1)
                {
                    return;
                }
            }
            ResetAllExpanderBackground();

            //選択したヘッダー枠をハイライトさせる
            //但し、cacheしておいたElementのヘッダー情報とvalueが一緒のインスタンスを探し出する
            IEnumerable<ElementHolder> ModifyElements = from elem in elements
                                                where elem.RNO == data.RNONumber
                                                && elem.date == data.RecDateForSort
                                                select elem;

            // No cached group may have this RNO and RecDateForSort, for example when the header's
            // Expander was not realized in the visual tree when the cache was built; then nothing
            // is highlighted.
            ElementHolder selected = ModifyElements.FirstOrDefault();
            if (selected == null)
            {
                return;
            }
            // The selected group gets the turquoise tile background, white text for every cached
            // TextBlock, including those inside the icon Canvas, and the selected category image.
            foreach (DependencyObject element in selected.uielements)
            {
                if (element is Expander)
                {
                    Expander expander = (Expander)element;
                    expander.Background = (SolidColorBrush)FindResource("TurquoiseTileBrush");
                }
                else if (element is TextBlock)
                {
                    TextBlock textblock = (TextBlock)element;
                    textblock.Foreground = new SolidColorBrush(Colors.White);
                }
                else if (element is Image)
                {
                    Image image = (Image)element;
                    if (image.Name == "category_selected")
                    {
                        image.Visibility = Visibility.Visible;
                    }
                    else if (image.Name == "category_unselected")
                    {
                        image.Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        //ExpanderのキャッシュTreeを作る
        private void MakeElementCache(DependencyObject targetElement)
        {
            // This is a depth-first walk of the visual tree. Each Expander becomes one holder, and
            // its subtree goes to MakeCacheTree rather than back into this search, so an Expander
            // nested inside a group is cached with that group instead of forming a new one.
            int count = VisualTreeHelper.GetChildrenCount(targetElement);
            if (count == 0) { return; }

            for (int i = 0; i < count; i++)
            {
                DependencyObject childElement = VisualTreeHelper.GetChild(targetElement, i);
                if (childElement is Expander)
                {
                    Expander expander = (Expander) childElement;
                    // Tag is cast to FileData and read by the ElementHolder constructor, so an
                    // Expander whose Tag is null or another type throws here.
                    ElementHolder newElement = new ElementHolder((FileData)expander.Tag);
                    List<DependencyObject> cache = new List<DependencyObject>();
                    cache.Add(expander);
                    MakeCacheTree(childElement, cache);
                    newElement.uielements = cache;
                    this.elements.Add(newElement);
                }
                else
                {
                    MakeElementCache(childElement);
                }
            }
        }

        //引数のExpaner　Tree情報だけをPickupし
        //更にキャッシュ処理に必要な情報を載せるための新たなクラス
        private class ElementHolder
        {
            /// <summary>
            /// RNO and date are copied from the tag's FileData when the holder is created and are
            /// the match keys for OnHeaderSelected; uielements is assigned afterwards by
            /// MakeElementCache.
            /// </summary>
            public readonly int RNO;
            public readonly string date;
            public List<DependencyObject> uielements;
            public ElementHolder(FileData data)
            {
                RNO = data.RNONumber;
                date = data.RecDateForSort;
            }
        }


        private void MakeCacheTree(DependencyObject targetElement , List<DependencyObject> cache)
        {
            // Collects Expanders, TextBlocks and the two named category images under one group.
            // The walk does not descend into any Expander, TextBlock or Image, and images with
            // other names are neither cached nor searched.
            int count = VisualTreeHelper.GetChildrenCount(targetElement);
            if (count == 0) { return; }

            for (int i = 0; i < count; i++)
            {
                DependencyObject childElement = VisualTreeHelper.GetChild(targetElement, i);
                if (childElement is Expander)
                {
                    Expander expander = (Expander) childElement;
                    cache.Add(expander);
                }
                else if (childElement is TextBlock)
                {
                    TextBlock textBlock = (TextBlock) childElement;
                    cache.Add(textBlock);
                }
                else if (childElement is Image)
                {
                    Image image = (Image)childElement;
                    if (image.Name == "category_selected")
                    {
                        cache.Add(image);
                    }
                    else if (image.Name == "category_unselected")
                    {
                        cache.Add(image);
                    }

                }
                else
                {
                    MakeCacheTree(childElement, cache);
                }
            }
        }

        private void FileListBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Each size change discards the old cache and rebuilds it from whatever Expanders the
            // tree contains at that moment.
            elements = new List<ElementHolder>();
            MakeElementCache(FileListBox);
        }

        private void DActionMainWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Subscription happens only when the new DataContext is a MainWindowViewModel; any
            // other value is ignored.
            MainWindowViewModel mainVM = this.DataContext as MainWindowViewModel;
            if (mainVM == null) { return; }
            mainVM.OnListItemSelected += OnListItemSelected;
            mainVM.OnListHeaderSelected += OnListHeaderSelected;
            mainVM.OnCategoryChanged += OnCategoryChanged;
            mainVM.OnListItemChanged += OnListItemChanged;
            mainVM.OnDeleteFileShortCut += OnDeleteFileShortCut;
            mainVM.OnDisplayDateFormatChanged += OnDisplayDateFormatChanged;
            mainVM.OnDisplaySpeedFormatChanged += OnDisplaySpeedFormatChanged;
        }

        private void OnListHeaderSelected(object sender, ListBoxItemChangeEventArgs args)
        {
            OnHeaderSelected(args.data);
        }

        private void OnListItemSelected(object sender, ListBoxItemChangeEventArgs args)
        {
            // Selecting a single item clears the highlight from every header, which does nothing
            // if the cache was dropped.
            ResetAllExpanderBackground();
        }

        private void OnCategoryChanged(object sender, EventArgs args)
        {
            // Dropping the cache forces the next header selection to rescan, so holders built for
            // the old list contents are not reused.
            elements = null;
        }
        private void OnListItemChanged(object sender, EventArgs args)
        {
            elements = null;
        }

        private void OnDisplayDateFormatChanged(object sender, EventArgs args)
        {
            MainWindowViewModel vm = this.DataContext as MainWindowViewModel;
            // The player receives the current date format from UserSettings each time the view
            // model signals a change.
            vm.PlayerViewModel.Player.UpdateDisplayDateFormatSettings(UserSettings.GetDisplayDateFormat());
        }
        private void OnDisplaySpeedFormatChanged(object sender, EventArgs args)
        {
            MainWindowViewModel vm = this.DataContext as MainWindowViewModel;
            vm.PlayerViewModel.Player.UpdateDisplaySpeedFormatSettings(UserSettings.GetDisplaySpeedFormat());
        }

        private void OnDeleteFileShortCut(object sender, EventArgs args)
        {
            MainWindowViewModel mainVM = this.DataContext as MainWindowViewModel;
            if (mainVM == null) { return; }
            // The shortcut targets the player view model's whole file list, the same set the menu
            // uses when its DataContext is the window view model.
            OpenDeleteFileDialog(mainVM.PlayerViewModel._Files);
        }

        private void DeleteMenuItem(object sender, RoutedEventArgs e)
        {
            // The files to delete depend on the menu item's DataContext. The window view model
            // yields all player files, and a single FileData yields that file. Anything else is
            // read dynamically as a group exposing Items, keeping only its FileData entries. The
            // type checks are exact, so a subclass falls through to the dynamic branch, where a
            // missing Items member throws at run time.
            MenuItem sourceItem = (MenuItem)e.Source;

            List<FileData> RemoveFiles = new List<FileData>();
            object parentData = sourceItem.DataContext;
            if (parentData.GetType() == typeof(MainWindowViewModel))
            {
                // This passes the view model's own List instance onward, not a copy.
                RemoveFiles = ((MainWindowViewModel)parentData).PlayerViewModel._Files;
            }
            else if (parentData.GetType() == typeof(FileData))
            {
                RemoveFiles.Add((FileData)parentData);
            }
            else
            {
                dynamic Data = parentData;
                dynamic itemsList = Data.Items;
                foreach (var item in itemsList)
                {
                    if (item is FileData)
                    {
                        RemoveFiles.Add((FileData)item);
                    }
                }
            }
            OpenDeleteFileDialog(RemoveFiles);
        }

        private void OpenDeleteFileDialog(List<FileData> Data)
        {
            // Returns without a dialog when there is nothing to delete, when there is no view
            // model, or when deletion is disabled.
            if (Data == null || Data.Count == 0) { return; }
            MainWindowViewModel mainVM = this.DataContext as MainWindowViewModel;
            if (mainVM == null || !mainVM.IsEnableDeleteFIle)
            {
                return;
            }
            string message;
            // One file is named on its own; several are named by their first and last entries, so
            // for files A, B and C the message shows A and C.
            if (Data.Count == 1)
            {
                message = String.Format(Properties.Languages.DeleteConfirmFile, Data.First().FileName);
            }
            else
            {
                message = String.Format(Properties.Languages.DeleteConfirmGroup, Data.First().FileName, Data.Last().FileName);
            }
            if (MessageBox.Show(message, Properties.Languages.ConfirmCommonTitle, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) == MessageBoxResult.Cancel)
            {
                return;
            }
            // This runs only after OK, clearing the native playlist through the player handle
            // before the view model deletes the files.
            PlayerNative.DActionPlayerClearPlaylist(mainVM.PlayerViewModel.Player.playerHandle);
            mainVM.DeleteFiles(Data);
        }



        private void ContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            MainWindowViewModel mainVM = this.DataContext as MainWindowViewModel;
            if (mainVM != null)
            {
                Grid parent = sender as Grid;
                if (parent != null && parent.ContextMenu != null)
                {
                    // Only the first item of the grid's context menu follows IsEnableDeleteFIle,
                    // and the other items are left unchanged.
                    MenuItem item = parent.ContextMenu.Items.GetItemAt(0) as MenuItem;
                    if (item != null)
                    {
                        item.IsEnabled = mainVM.IsEnableDeleteFIle;
                    }
                }
            }
        }
        #region Full SCreen Player

        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);
            // Minimizing closes any full-screen player window so it does not stay on screen while
            // its owner is minimized.
            if (WindowState == WindowState.Minimized)
            {
                CloseFullScreenWindow();
            }
        }

        private void CloseFullScreenWindow()
        {
            // Finds the first owned window of exactly FullScreenPlayerWindow type. It detaches the
            // player from that window, calls SetPlayerWindow and closes it, then returns, so at
            // most one window is closed per call.
            for (int i = 0 ; i < OwnedWindows.Count; i++)
            {
                Window ownedWindow = OwnedWindows[i];
                if (ownedWindow.GetType() != typeof(FullScreenPlayerWindow))
                {
                    continue;
                }
                FullScreenPlayerWindow targetWindow = ownedWindow as FullScreenPlayerWindow;
                targetWindow.DismissPlayerFromWindow();
                PlayerUserControl.SetPlayerWindow();
                targetWindow.Close();
                return;
            }
        }
        #endregion
    }
}
