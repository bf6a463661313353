/*
 * Provides a forward-only cursor for decoding binary data. SpanReader holds a read-only byte span
 * and an Index, and each Read method decodes at Index and then moves Index past what it consumed,
 * so calls must follow the layout of the data in order. Scalar reads go through BitConverter in
 * the platform's byte order. Bulk reads reinterpret a slice in place with MemoryMarshal.Cast.
 * Object reads defer to ISpanObject types that report their own Size, and the Size extension sums
 * those sizes across a sequence.
 */
namespace MelsaVio.Device{
	public static class SpanObjectExtension
	{
		/// <summary>
		/// Total byte length of a sequence of span objects: three objects of sizes 4, 4 and 8 give
		/// 16, and an empty sequence gives 0.
		/// </summary>
		public static int Size<T>(this IEnumerable<T> values) where T : ISpanObject<T>
		{
			return values.Sum(x => x.Size);
		}
	}
	public ref struct SpanReader
	{
		readonly ReadOnlySpan<byte> span;
		/// <summary>
		/// Byte offset of the next read; it can be set freely, even past the end, and the next read
		/// then throws from slicing or BitConverter.
		/// </summary>
		int index;
		public required ReadOnlySpan<byte> Span { readonly get => span; init => span = value; }
		public int Index { readonly get => index; set => index = value; }

		/// <summary>
		/// True once Index has reached or passed the end, so a Skip beyond the length also counts
		/// as complete.
		/// </summary>
		public bool Complete => Index >= Span.Length;

		[System.Diagnostics.CodeAnalysis.SetsRequiredMembers]
		public SpanReader(ReadOnlySpan<byte> span) { index = 0; Span = span; }
		public override string ToString()
		{
			return $"{Index}/{Span.Length}";
		}
		/// <summary>
		/// Moves without any bounds check and returns the new position; a negative count moves
		/// backward.
		/// </summary>
		public int Skip(int count)
		{
			Index += count;
			return Index;
		}
		/// <summary>
		/// If fewer than eight bytes remain, BitConverter throws before Index moves, so a failed
		/// read leaves the position unchanged; the other scalar reads behave the same way.
		/// </summary>
		public long ReadLong()
		{
			var result = BitConverter.ToInt64(Span[Index..]);
			Index += 8;
			return result;
		}
		public ulong ReadULong()
		{
			var result = BitConverter.ToUInt64(Span[Index..]);
			Index += 8;
			return result;
		}
		public int ReadInt()
		{
			var result = BitConverter.ToInt32(Span[Index..]);
			Index += 4;
			return result;
		}
		public uint ReadUInt()
		{
			var result = BitConverter.ToUInt32(Span[Index..]);
			Index += 4;
			return result;
		}
		public short ReadShort()
		{
			var result = BitConverter.ToInt16(Span[Index..]);
			Index += 2;
			return result;
		}
		public ushort ReadUShort()
		{
			var result = BitConverter.ToUInt16(Span[Index..]);
			Index += 2;
			return result;
		}
		public byte ReadByte()
		{
			// Post-increment reads the current byte and then advances by one. (Mono's span indexer
			// cannot be called from C#, so the byte is read through its reference.)
			return System.Runtime.InteropServices.MemoryMarshal.GetReference(Span.Slice(Index++, 1));
		}
		public ReadOnlySpan<byte> ReadBytes(int count)
		{
			var result = Span.Slice(Index, count);
			Index += count;
			return result;
		}
		/// <summary>
		/// The result is a view over the same bytes rather than a copy, so it stays tied to the
		/// underlying buffer; count 3 consumes 24 bytes.
		/// </summary>
		public ReadOnlySpan<ulong> ReadULongs(int count)
		{
			var result = System.Runtime.InteropServices.MemoryMarshal.Cast<byte, ulong>(Span.Slice(Index, count * 8));
			Index += count * 8;
			return result;
		}
		public ReadOnlySpan<uint> ReadUInts(int count)
		{
			var result = System.Runtime.InteropServices.MemoryMarshal.Cast<byte, uint>(Span.Slice(Index, count * 4));
			Index += count * 4;
			return result;
		}
		public ReadOnlySpan<int> ReadInts(int count)
		{
			var result = System.Runtime.InteropServices.MemoryMarshal.Cast<byte, int>(Span.Slice(Index, count * 4));
			Index += count * 4;
			return result;
		}
		public ReadOnlySpan<float> ReadSingles(int count)
		{
			var result = System.Runtime.InteropServices.MemoryMarshal.Cast<byte, float>(Span.Slice(Index, count * 4));
			Index += count * 4;
			return result;
		}
		public float ReadSingle()
		{
			var result = BitConverter.ToSingle(Span[Index..]);
			Index += 4;
			return result;
		}
		public double ReadDouble()
		{
			var result = BitConverter.ToDouble(Span[Index..]);
			Index += 8;
			return result;
		}
		public string ReadString(int byteCount)
		{
			return ReadString(byteCount, System.Text.Encoding.ASCII);
		}
		/// <summary>
		/// Consumes exactly byteCount bytes, then strips NUL and space characters from both ends,
		/// so a padded four-byte field "AB\0\0" yields "AB" while still advancing by four.
		/// </summary>
		public string ReadString(int byteCount, System.Text.Encoding encoding)
		{
			return encoding.GetString(ReadBytes(byteCount)).Trim(['\0', ' ']);
		}
		/// <summary>
		/// Advances by the size that FileManager.ByteSpanToStruct reports; on failure Index stays
		/// put and InvalidCastException is thrown.
		/// </summary>
		public T ReadStruct<T>() where T : new()
		{
			if (FileManager.ByteSpanToStruct<T>(Span[Index..], out var size, out var result))
			{
				Index += size;
				return result;
			}
			throw new InvalidCastException();
		}
		/// <summary>
		/// Builds T with its own Create from the current position and advances by the object's
		/// Size. Throws, leaving Index where it was, when Create fails.
		/// </summary>
		public T ReadSpanObject<T>() where T : ISpanObject<T>
		{
			if (SpanObject<T>.Create(Span[Index..], out var result))
			{
				Index += result.Size;
				return result;
			}
			throw new InvalidCastException();
		}
		/// <summary>
		/// Reads count objects one after another, each stepping by its own Size.
		/// </summary>
		public T[] ReadSpanObjects<T>(int count) where T : ISpanObject<T>
		{
			var result = new T[count];
			for (int i = 0; i < count; i++)
			{
				// Objects may differ in size; an exception partway through leaves Index just after
				// the objects already read.
				result[i] = ReadSpanObject<T>();
			}
			return result;
		}
		/// <summary>
		/// Element size comes from Marshal.SizeOf; with count 2 and a 12-byte struct, 24 bytes are
		/// reinterpreted in place and consumed.
		/// </summary>
		public ReadOnlySpan<T> ReadStructs<T>(int count) where T : struct
		{
			var size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(T));
			var result = System.Runtime.InteropServices.MemoryMarshal.Cast<byte, T>(Span.Slice(Index, count * size));
			Index += count * size;
			return result;
		}
	}
}
