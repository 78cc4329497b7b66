// Stand-in for the Google.Apis.Gmail.v1 package, which is not served here: only what GmailAPI calls.
// Users.Messages.Send posts the message through Google.Apis (the credential puts the Bearer token on it)
// to {BaseUri}gmail/v1/users/{userId}/messages/send; BaseUri comes from the environment variable
// GMAIL_BASE_URI, else it is the real service's.
using System;
using System.Collections.Generic;
using Google.Apis.Discovery;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Util;
using Newtonsoft.Json;

namespace Google.Apis.Gmail.v1
{
    public class GmailService : BaseClientService
    {
        public GmailService(Initializer initializer) : base(initializer)
        {
            Users = new UsersResource(this);
        }

        public override string Name => "gmail";

        public override string BaseUri => Environment.GetEnvironmentVariable("GMAIL_BASE_URI") ?? "https://gmail.googleapis.com/";

        public override string BasePath => string.Empty;

        public override IList<string> Features => new string[0];

        public virtual UsersResource Users { get; }

        public class Scope
        {
            public const string GmailSend = "https://www.googleapis.com/auth/gmail.send";
        }
    }

    public class UsersResource
    {
        public UsersResource(IClientService service)
        {
            Messages = new MessagesResource(service);
        }

        public virtual MessagesResource Messages { get; }

        public class MessagesResource
        {
            private readonly IClientService service;

            public MessagesResource(IClientService service)
            {
                this.service = service;
            }

            public virtual SendRequest Send(Data.Message body, string userId) => new SendRequest(service, body, userId);

            public class SendRequest : ClientServiceRequest<Data.Message>
            {
                private readonly Data.Message body;

                public SendRequest(IClientService service, Data.Message body, string userId) : base(service)
                {
                    this.body = body;
                    UserId = userId;
                    InitParameters();
                }

                [RequestParameter("userId", RequestParameterType.Path)]
                public virtual string UserId { get; }

                public override string MethodName => "send";

                public override string HttpMethod => "POST";

                public override string RestPath => "gmail/v1/users/{userId}/messages/send";

                protected override object GetBody() => body;

                protected override void InitParameters()
                {
                    base.InitParameters();
                    RequestParameters.Add("userId", new Parameter { Name = "userId", IsRequired = true, ParameterType = "path" });
                }
            }
        }
    }
}

namespace Google.Apis.Gmail.v1.Data
{
    /// <summary>
    /// Only raw is kept here, whereas the real Gmail Data.Message also has id, threadId, labelIds
    /// and other fields, so a send response's id is dropped when it is read into this type.
    /// </summary>
    public class Message
    {
        [JsonProperty("raw")]
        public virtual string Raw { get; set; }
    }
}
