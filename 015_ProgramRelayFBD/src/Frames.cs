/*
 * Splits a program image into frames written one after another to a BinaryWriter. Each frame holds
 * at most FrameBlocks 8-byte blocks, starting at the device's StartingAddress. MakeFrames returns
 * how many frames it wrote.
 */
namespace ProgramRelayFBD
{
    using Jalmenex.ProgrammableRelay;
    using System;
    using System.IO;

    public class Frames
    {
        public Frames()
        {
        }

        public int MakeFrames(DeviceDescription device, byte[] program, int length, BinaryWriter writer)
        {
            int N = 0;
            int T = 0x01;

            // A single data buffer is reused for every frame, sized for the largest frame.
            byte[] D = new byte[device.FrameBlocks * 8];

            int bgnAddress = device.StartingAddress;
            int endAddress = bgnAddress + length - 1;
            int A = bgnAddress;
            while (A <= endAddress)
            {
                using (MemoryStream stream = new MemoryStream())
                using (BinaryWriter bw = new BinaryWriter(stream))
                {
                    // Takes whole 8-byte blocks, rounding up. With length 20 and FrameBlocks 2,
                    // the first frame has 2 blocks and the second has (4 + 7) / 8 = 1. The program
                    // array must therefore hold length rounded up to a multiple of 8, or
                    // ConstrainedCopy throws.
                    int L = Math.Min(device.FrameBlocks, (endAddress - A + 1 + 7) / 8);
                    // The checksum is seeded from both loader versions and then covers the header
                    // and data.
                    uint K = (uint)(device.LoaderDeviceVersion << 16) | device.LoaderVersion;
                    int frameBytes = 14 + L * 8 + 4;

                    // The count covers the header, data and checksum but not this 4-byte count
                    // itself.
                    bw.Write(frameBytes);

                    Array.ConstrainedCopy(program, A - device.StartingAddress, D, 0, L * 8);

                    FrameHeader H = new FrameHeader(L, T, A, 0);
                    byte[] buf = H.GetBytes();

                    K = Fletcher32.Checksum(K, buf);
                    bw.Write(buf);

                    K = Fletcher32.Checksum(K, D, 0, L * 8);
                    bw.Write(D, 0, L * 8);

                    byte[] array = BitConverter.GetBytes(Fletcher32.Complement(K));
                    // The complemented checksum is written in the reverse of BitConverter's byte
                    // order.
                    Array.Reverse(array);
                    bw.Write(array);

                    A += L * 8;
                    N++;

                    // GetBuffer can be longer than the data, so only Length bytes are copied.
                    writer.Write(stream.GetBuffer(), 0, (int)stream.Length);
                }
            }

            return N;
        }
    }
}
