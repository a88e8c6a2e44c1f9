// Stands in for the WAV reading and writing inside the BASS audio library (sample loading) and
// its add-ons (the encoders' and WaveWriter's file output): parses RIFF/WAVE bytes to float frames
// and writes RIFF/WAVE headers.
using System.Buffers.Binary;
using System.Text;

namespace Un4seen.Bass;

internal static class RiffWave
{
    private const int FormatPcm = 1;
    private const int FormatFloat = 3;
    private const int FormatExtensible = 0xFFFE;

    /// <summary>
    /// Reads a RIFF/WAVE file (PCM 8/16/24/32-bit or 32-bit float) into interleaved floats; null
    /// when the bytes are not such a file.
    /// </summary>
    public static float[]? Parse(ReadOnlySpan<byte> file, out int freq, out int chans)
    {
        freq = 0;
        chans = 0;
        if (file.Length < 12 || !file[..4].SequenceEqual("RIFF"u8) || !file.Slice(8, 4).SequenceEqual("WAVE"u8))
            return null;

        int format = 0, bits = 0;
        ReadOnlySpan<byte> data = default;
        bool hasFormat = false, hasData = false;
        int pos = 12;
        while (pos + 8 <= file.Length)
        {
            ReadOnlySpan<byte> id = file.Slice(pos, 4);
            int size = BinaryPrimitives.ReadInt32LittleEndian(file.Slice(pos + 4, 4));
            int body = pos + 8;
            if (size < 0 || body + size > file.Length)
                size = file.Length - body; // a truncated last chunk keeps what is there
            if (id.SequenceEqual("fmt "u8) && size >= 16)
            {
                format = BinaryPrimitives.ReadUInt16LittleEndian(file.Slice(body, 2));
                chans = BinaryPrimitives.ReadUInt16LittleEndian(file.Slice(body + 2, 2));
                freq = BinaryPrimitives.ReadInt32LittleEndian(file.Slice(body + 4, 4));
                bits = BinaryPrimitives.ReadUInt16LittleEndian(file.Slice(body + 14, 2));
                // WAVE_FORMAT_EXTENSIBLE names the real format in the first two bytes of its sub-format GUID.
                if (format == FormatExtensible && size >= 26)
                    format = BinaryPrimitives.ReadUInt16LittleEndian(file.Slice(body + 24, 2));
                hasFormat = true;
            }
            else if (id.SequenceEqual("data"u8))
            {
                data = file.Slice(body, size);
                hasData = true;
            }
            pos = body + size + (size & 1);
        }

        if (!hasFormat || !hasData || chans <= 0 || freq <= 0)
            return null;
        if (!(format == FormatPcm && bits is 8 or 16 or 24 or 32) && !(format == FormatFloat && bits == 32))
            return null;

        int bytesPerSample = bits / 8;
        int count = data.Length / bytesPerSample / chans * chans;
        float[] samples = new float[count];
        for (int i = 0; i < count; i++)
        {
            ReadOnlySpan<byte> s = data.Slice(i * bytesPerSample, bytesPerSample);
            samples[i] = format == FormatFloat
                ? BinaryPrimitives.ReadSingleLittleEndian(s)
                : bits switch
                {
                    8 => (s[0] - 128) / 128f,
                    16 => BinaryPrimitives.ReadInt16LittleEndian(s) / 32768f,
                    24 => ((s[0] | (s[1] << 8) | (s[2] << 16)) << 8 >> 8) / 8388608f,
                    _ => BinaryPrimitives.ReadInt32LittleEndian(s) / 2147483648f,
                };
        }
        return samples;
    }

    /// <summary>Writes a 44-byte RIFF/WAVE header: 16-bit PCM, or 32-bit IEEE float.</summary>
    public static void WriteHeader(Stream stream, int freq, int chans, bool isFloat, long dataLength)
    {
        int bits = isFloat ? 32 : 16;
        int blockAlign = chans * bits / 8;
        byte[] header = new byte[44];
        Span<byte> h = header;
        Encoding.ASCII.GetBytes("RIFF", h[..4]);
        BinaryPrimitives.WriteUInt32LittleEndian(h.Slice(4, 4), (uint)Math.Min(uint.MaxValue, 36 + dataLength));
        Encoding.ASCII.GetBytes("WAVEfmt ", h.Slice(8, 8));
        BinaryPrimitives.WriteInt32LittleEndian(h.Slice(16, 4), 16);
        BinaryPrimitives.WriteInt16LittleEndian(h.Slice(20, 2), (short)(isFloat ? FormatFloat : FormatPcm));
        BinaryPrimitives.WriteInt16LittleEndian(h.Slice(22, 2), (short)chans);
        BinaryPrimitives.WriteInt32LittleEndian(h.Slice(24, 4), freq);
        BinaryPrimitives.WriteInt32LittleEndian(h.Slice(28, 4), freq * blockAlign);
        BinaryPrimitives.WriteInt16LittleEndian(h.Slice(32, 2), (short)blockAlign);
        BinaryPrimitives.WriteInt16LittleEndian(h.Slice(34, 2), (short)bits);
        Encoding.ASCII.GetBytes("data", h.Slice(36, 4));
        BinaryPrimitives.WriteUInt32LittleEndian(h.Slice(40, 4), (uint)Math.Min(uint.MaxValue, dataLength));
        stream.Write(header);
    }

    /// <summary>Converts float samples to the channel's byte format: 16-bit (clipped) or 32-bit float.</summary>
    public static void ToBytes(ReadOnlySpan<float> samples, bool isFloat, Span<byte> dest)
    {
        for (int i = 0; i < samples.Length; i++)
        {
            if (isFloat)
                BinaryPrimitives.WriteSingleLittleEndian(dest.Slice(i * 4, 4), samples[i]);
            else
                BinaryPrimitives.WriteInt16LittleEndian(dest.Slice(i * 2, 2),
                    (short)Math.Clamp(MathF.Round(samples[i] * 32768f), short.MinValue, short.MaxValue));
        }
    }
}
