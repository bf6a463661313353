/*
 * Studio editing modes, header styles and search option flags.
 */
using System;

namespace MelsaVio.Studio
{
    public enum EditMode
    { 
        Loading = 0x00,
        Default = 0x01,
        ContactChange = 0x02,
        BranchInsert = 0x03,
        Monitoring = 0x04,
        ReadOnly = 0x05
    }

    public enum HeaderType
    {
        None,
        Index,
        Text
    }

    /// <summary>
    /// Members are distinct bits, so MatchWholeWord | CommentSearch is 0x03 and carries both
    /// options.
    /// </summary>
    [Flags]
    public enum FindOptions
    {
        None = 0x00,
        MatchWholeWord = 0x01,
        CommentSearch = 0x02
    }
}
