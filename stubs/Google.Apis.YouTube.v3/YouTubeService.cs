// Stand-in for the YouTube Data API v3 client, which no package registry serves here. Only what
// YouTubeUpLoader calls: the service, its upload scope and Videos.Insert. The resumable upload
// itself is Google.Apis' own ResumableUpload.
using System.Collections.Generic;
using System.IO;
using Google.Apis.Services;
using Google.Apis.YouTube.v3.Data;

namespace Google.Apis.YouTube.v3
{
    public class YouTubeService : BaseClientService
    {
        public YouTubeService(Initializer initializer) : base(initializer)
        {
            Videos = new VideosResource(this);
        }

        public override string Name => "youtube";
        public override string BaseUri => "https://www.googleapis.com/youtube/v3/";
        public override string BasePath => "youtube/v3/";
        public override IList<string> Features => new string[0];

        public virtual VideosResource Videos { get; }

        public static class Scope
        {
            public const string YoutubeUpload = "https://www.googleapis.com/auth/youtube.upload";
        }
    }

    public class VideosResource
    {
        private readonly Google.Apis.Services.IClientService service;

        public VideosResource(Google.Apis.Services.IClientService service)
        {
            this.service = service;
        }

        public virtual InsertMediaUpload Insert(Video body, string part, Stream stream, string contentType)
        {
            return new InsertMediaUpload(service, body, part, stream, contentType);
        }

        /// <summary>
        /// Uploads a video with its metadata; part names the metadata parts that are sent.
        /// </summary>
        public class InsertMediaUpload : Google.Apis.Upload.ResumableUpload<Video, Video>
        {
            public InsertMediaUpload(Google.Apis.Services.IClientService service, Video body, string part, Stream stream, string contentType)
                : base(service, "/upload/youtube/v3/videos", "POST", stream, contentType)
            {
                Part = part;
                Body = body;
            }

            [Google.Apis.Util.RequestParameter("part", Google.Apis.Util.RequestParameterType.Query)]
            public virtual string Part { get; private set; }
        }
    }
}
