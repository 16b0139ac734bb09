/*
 * Holds the map view's current file, a read position and an optional array of all files, and
 * reports changes through property-change notifications. UpdateFileData swaps the file and resets
 * the position to 0, after which UpdateCurrentPosition accepts the next position whatever its
 * distance; later positions are taken only when they move far enough. The zoom methods send named
 * notifications without changing any state.
 */
using GartaVia.Models.DataBase;
using System;
using System.Net.Configuration;

namespace GartaVia.ViewModels.UserControls
{
    class MapUserControlViewModel : ViewModelBase
    {
        private FileData _FileData;
        private long _CurrentPosition;
        private FileData[] _AllFiles;

        /// <summary>
        /// allFiles defaults to null, so AllFiles may be null.
        /// </summary>
        public MapUserControlViewModel(FileData fileData,FileData[] allFiles = null)
        {
            this._FileData = fileData;
            this._CurrentPosition = 0;
            this._AllFiles = allFiles;
        }

        public FileData FileData
        {
            get
            {
                return _FileData;
            }

            set
            {
                _FileData = value;
                RaisePropertyChanged();
            }
        }

        public long CurrentPosition
        {
            get
            {
                return _CurrentPosition;
            }

            set
            {
                // No notification here; UpdateCurrentPosition raises its own after setting the
                // value.
                _CurrentPosition = value;
            }
        }

        public FileData[] AllFiles
        {
            get
            {
                return _AllFiles;
            }
        }

        // 前回と大きく位置が変わっていなければ、イベントを発行しない
        public void UpdateCurrentPosition(long position)
        {
            // Zero counts as unset, so the first value is always taken; after that a jump of at
            // least 1000 is needed, e.g. from 5000 a move to 5600 is ignored but 6000 is taken.
            // Listeners must match the lowercase name "currentPosition".
            if (this.CurrentPosition == 0 || Math.Abs(position - this.CurrentPosition) >= 1000)
            {
                this.CurrentPosition = position;

                // ファクトリーメソッドでViewModelインスタンス生成後に
                // CurrentPositionの値をセットするのでGPSマップの時刻画面にGPS記録時刻を
                // 正常に表示する為 RaisePropertyChangedを呼び出し追加
                // Xaml上ViewModelのCurrentPositionの値を参照する箇所がGPSマップ上の
                // 時刻画面に設定していて、loadedイベントで[SetLocation()]メソッド
                // 実行後にXamlのBindingエンジンによりCurrentPositionの値を参照し
                // 時刻を設定するが、RaisePropertyChangedを通さない為変化を認知せず値が
                // 再取得されず 未定義(00.00)を画面に表示していた様子。

                this.RaisePropertyChanged("currentPosition");
            }
        }

        public void UpdateFileData(FileData fileData)
        {
            // Resetting to 0 lets the next UpdateCurrentPosition call through regardless of
            // distance.
            this.CurrentPosition = 0;   // map画面用の初期表示値
            this.FileData = fileData;
            // The setter has already raised "FileData"; this adds the lowercase "fileData" name
            // for listeners that use it.
            this.RaisePropertyChanged("fileData");
        }

        // ズームイン:画面]ボタンクリック時の伝達用
        public void IncrementZoom()
        {
            // A signal only: there is no zoomIncrement property, so listeners react to the name
            // alone.
            this.RaisePropertyChanged("zoomIncrement");
        }
        // ズームアウト:画面]ボタンクリック時の伝達用
        public void DecrementZoom()
        {
            this.RaisePropertyChanged("zoomDecrement");
        }
    }
}
