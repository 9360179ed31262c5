/*
 * Data holder for one Instagram post, exposed as an ISocialNetworkCheckin with a caption and
 * avatar URL; the constructor fixes Network to "Instagram" behind a private setter.
 */
using System;

namespace ZalroDex.Common.Models.SocialNetworking
{
    public class InstagramPost : ISocialNetworkCheckin
    {
        public InstagramPost()
        {
            Network = "Instagram";
        }

        public string Network { get; private set; }
        public string CheckinId { get; set; }
        public string UserId { get; set; }
        public string UserAvatarUrl { get; set; }
        public string DisplayName { get; set; }
        public string PhotoUrl { get; set; }
        public string Caption { get; set; }
        public DateTime CheckInTime { get; set; }

        /// <summary>
        /// Compares by CheckinId only, ignoring every other field; a post whose other side has a
        /// null CheckinId never matches, and the hash below is -1 in that case.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is InstagramPost)
            {
                var post = (InstagramPost)obj;
                return post.CheckinId != null && post.CheckinId.Equals(CheckinId);
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            if (CheckinId == null) return -1;
            return CheckinId.GetHashCode();
        }
    }
}
