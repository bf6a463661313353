namespace MelsaVio.Ladder;

/// <summary>
/// 編譯訊息類型(一些文字代號)
/// </summary>
public enum CompileMsg
{
    /// <summary>
    /// (33) 表示型式有語法錯誤
    /// </summary>
    ERROR = 33,
    /// <summary>
    /// (35) 表示語法有誤
    /// </summary>
   WARNING = 35,
    /// <summary>
    /// (126) 表示為編譯過程中的訊息
    /// </summary>
    INFO = 126
} //enum CompileMsg
