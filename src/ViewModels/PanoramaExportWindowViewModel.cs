/*
 * Holds the choices for a panorama export window as bindable properties: camera direction (default
 * Downward), SNS size (default SizeHD) and whether the size choice is enabled. Each setter stores
 * the value and raises PropertyChanged only when the value differs from the current one, so
 * two-way bindings do not cause repeated notifications. WindowTitle is read-only and comes from
 * the localized resources.
 */
using GartaVia.Common;
using System;

namespace GartaVia.ViewModels
{
    class PanoramaExportWindowViewModel : ViewModelBase
    {
        private Boolean _IsSNSSizeEnable = false;
        private CameraDirectionType _CameraDirectionType = CameraDirectionType.Downward;
        private SNSSizeType _SNSSizeType = SNSSizeType.SizeHD;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PanoramaExportWindowViewModel()
        {
            // Set through the property, so PropertyChanged fires only when
            // CommonUtil.IsWin8OrMore() returns true; otherwise the false field default stays.
            this.IsSNSSizeEnable = CommonUtil.IsWin8OrMore();
        }

        public string WindowTitle
        {
            get
            {
                // There is no setter and no change notification, so a binding shows whatever the
                // resource returns when it is first read.
                return Properties.Languages.SNSUploadTitle;
            }
        }

        /// <summary>
        /// CameraDirectionType
        /// </summary>
        public CameraDirectionType CameraDirectionType
        {
            get
            {
                return this._CameraDirectionType;
            }

            set
            {
                if (this._CameraDirectionType != value)
                {
                    this._CameraDirectionType = value;
                    RaisePropertyChanged("CameraDirectionType");
                }
            }
        }

        /// <summary>
        /// IsSNSSizeEnable
        /// </summary>
        public Boolean IsSNSSizeEnable
        {
            get
            {
                return this._IsSNSSizeEnable;
            }

            set
            {
                if (this._IsSNSSizeEnable != value)
                {
                    this._IsSNSSizeEnable = value;
                    RaisePropertyChanged("IsSNSSizeEnable");
                }
            }
        }

        /// <summary>
        /// SNSSizeType
        /// </summary>
        public SNSSizeType SNSSizeType
        {
            get
            {
                return this._SNSSizeType;
            }

            set
            {
                if (this._SNSSizeType != value)
                {
                    this._SNSSizeType = value;
                    RaisePropertyChanged("SNSSizeType");
                }
            }
        }
    }
}
