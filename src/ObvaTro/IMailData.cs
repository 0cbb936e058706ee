/*
 * Read-only mail record: ID, a MAIL_TYPE, title and body, send and expire times, an expireHours
 * count and attachment key-value pairs.
 */
using System;
using System.Collections.Generic;

namespace ObvaTro
{
    public interface IMailData
    {
        int ID { get; }
        MAIL_TYPE type { get; }

        string title { get; }

        string body { get; }

        DateTime sendTime { get; }

        DateTime expireTime { get; }

        int expireHours { get; }

        IEnumerable<IAttachment> attachments { get; }
    }

    public enum MAIL_TYPE
    {
        NORMAL,
        HIDDEN
    }
}
