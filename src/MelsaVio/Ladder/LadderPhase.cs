/*
 * Compile phase order, and message kinds whose values are marker character codes.
 */
namespace MelsaVio.Ladder
{
    public enum CompilePhase
    {
        SUBROUTINE,
        MAIN,
        DONE
    }

    public enum CompileMsg
    {
        ERROR = '!',
        WARNING = '#',
        INFO = '~'
    }
}
