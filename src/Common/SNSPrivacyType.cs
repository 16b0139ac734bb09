/*
 * Upload visibility choices; SNSUploadAction.StartUpload maps each one to an uploader privacy
 * state.
 */
namespace GartaVia.Common
{
    public enum SNSPrivacyType
    {
        Public = 1,
        Private = 2,
        Unlisted = 3,
        FriendsOfFriend = 4,
    }
}
