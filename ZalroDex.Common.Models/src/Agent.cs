using System;
using MongoDB.Bson.Serialization.Attributes;

namespace ZalroDex.Common.Models
{
    /// <summary>
    /// The store's agent program and when it last reported in.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class Agent
    {
        public bool AgentRunsOnServer { get; set; }
        public DateTime LastPhoneHome { get; set; }
    }

    [BsonIgnoreExtraElements]
    public class AgentErrorLog
    {
        public DateTime ErrorDateTime { get; set; }
    }
}
