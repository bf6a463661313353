/*
 * Reads primitive values, arrays and structs in sequence from a byte span, each read taking its
 * bytes at Index and then moving Index past them. Multi-byte values go through BitConverter or
 * MemoryMarshal.Cast, so they use the machine's byte order. Being a ref struct, a copy made by
 * passing it by value keeps its own Index, so a helper must take the reader by ref for its reads
 * to advance the caller's position.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Device
{
    public ref struct SpanReader
    {
        private readonly ReadOnlySpan<byte> span;
        private int index;
        public required ReadOnlySpan<byte> Span { readonly get { return span; } init { span = value; } }
        public int Index { readonly get { return index; } set { index = value; } }
        /// <summary>
        /// Index can be set by hand past the end, and that also counts as complete.
        /// </summary>
        public bool Complete { get { return Index >= Span.Length; } }

        /// <summary>
        /// Lets callers write new SpanReader(bytes) without an object initializer for the required
        /// Span.
        /// </summary>
        [SetsRequiredMembers]
        public SpanReader(ReadOnlySpan<byte> span)
        {
            Index = 0;
            Span = span;
        }

        public override string ToString()
        {
            return $"{Index}/{Span.Length}";
        }

        public long ReadLong()
        {
            // Span.Slice throws when Index is past the end, and BitConverter throws when fewer
            // than 8 bytes remain; either way Index is left unchanged.
            long val = BitConverter.ToInt64(Span.Slice(Index));
            Index += 8;
            return val;
        }

        public int ReadInt()
        {
            int val = BitConverter.ToInt32(Span.Slice(Index));
            Index += 4;
            return val;
        }

        public uint ReadUInt()
        {
            uint val = BitConverter.ToUInt32(Span.Slice(Index));
            Index += 4;
            return val;
        }

        public short ReadShort()
        {
            short val = BitConverter.ToInt16(Span.Slice(Index));
            Index += 2;
            return val;
        }

        public ushort ReadUShort()
        {
            ushort val = BitConverter.ToUInt16(Span.Slice(Index));
            Index += 2;
            return val;
        }

        public byte ReadByte()
        {
            return Span[Index++];
        }

        public byte[] ReadBytes(int count)
        {
            byte[] results = new byte[count];
            Span.Slice(Index, count).CopyTo(results);
            Index += count;
            return results;
        }

        public uint[] ReadUInts(int count)
        {
            uint[] results = new uint[count];
            // Reinterprets count * 4 bytes as uints, e.g. count 3 takes 12 bytes starting at Index
            // and moves Index by 12.
            MemoryMarshal.Cast<byte, uint>(Span.Slice(Index, count * sizeof(uint))).CopyTo(results);
            Index += count * sizeof(uint);
            return results;
        }

        public float[] ReadSingles(int count)
        {
            float[] results = new float[count];
            MemoryMarshal.Cast<byte, float>(Span.Slice(Index, count * sizeof(float))).CopyTo(results);
            Index += count * sizeof(float);
            return results;
        }

        public float ReadSingle()
        {
            float val = BitConverter.ToSingle(Span.Slice(Index));
            Index += 4;
            return val;
        }

        public double ReadDouble()
        {
            double val = BitConverter.ToDouble(Span.Slice(Index));
            Index += 8;
            return val;
        }

        public T ReadStruct<T>() where T : new()
        {
            // The helper reports the bytes it consumed in read; Index moves by that amount only on
            // success, and a failed conversion throws without moving it.
            if(FileManager.ByteSpanToStruct(Span.Slice(Index), out int read, out T result))
            {
                Index += read;
                return result;
            }
            else
            {
                throw new InvalidCastException();
            }
        }
    }
}
