namespace MelsaVio
{
    public static class ASIUtility
    {
        /// <summary>
        /// ASI slave address text from a slave id: ids 0-31 are the A addresses, 32-63 the B
        /// addresses of the same numbers (id 33 is "1B").
        /// </summary>
        public static string GetAddress(byte id)
        {
            return $"{id % 32}" + (id < 32 ? "A" : "B");
        }
    }
}
