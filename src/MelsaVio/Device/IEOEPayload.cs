namespace MelsaVio.Device
{
    /// <summary>
    /// Body of an EOE message (Comms.MsgEOE&lt;T&gt;), written after the EOE header.
    /// </summary>
    public interface IEOEPayload : ICompilable
    {
    }
}
