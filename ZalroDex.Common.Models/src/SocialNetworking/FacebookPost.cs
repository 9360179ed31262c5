/*
 * Plain data holder for one Facebook post: post and author ids, author name and avatar URL,
 * message text and creation time.
 */
using System;

namespace ZalroDex.Common.Models.SocialNetworking
{
    public class FacebookPost
    {
        public string PostId { get; set; }
        public string UserId { get; set; }
        public string UserAvatarUrl { get; set; }
        public string UserName { get; set; }
        public string Message { get; set; }
        public DateTime CreatedTime { get; set; }

    }
}
