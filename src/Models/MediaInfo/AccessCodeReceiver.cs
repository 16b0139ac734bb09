using Google.Apis.Auth.OAuth2;

namespace GartaVia.Models.MediaInfo
{
    /// <summary>
    /// サインインの認可コードを受け取る（ブラウザで認可し、ローカルで受ける）
    /// </summary>
    class AccessCodeReceiver : LocalServerCodeReceiver
    {
    }
}
