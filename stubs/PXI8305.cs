// Stand-in for the PXI8305 data-acquisition card and its driver, which can't be had here: only the
// members that Form1 calls. The signals on the card's inputs come from the environment variable
// PXI8305_AI, read when the card is opened: millivolts for CH0, CH1, ... separated by commas; a
// channel not listed reads 0 mV. Card 0 is there only while PXI8305_AI is set: without it, the status
// query of an opened card fails.
using System;
using System.Globalization;

namespace Sys {
    public static class PXI8305 {

        public struct PXI8305_PARA_AD {
            public int ADMode;
            public int FirstChannel;
            public int LastChannel;
            public int Frequency;
            public int GroupInterval;
            public int Gains;
            public int InputRange;
            public int TriggerMode;
            public int TriggerType;
            public int TriggerDir;
            public int ClockSource;
            public int bClockOutput;
            public int bPXIClockSourceDir;
            public int PXIClockSource;
            public int GroundingMode;
        }

        public struct PXI8305_STATUS_AD {
            public int bHalf;
        }

        // Low end and span in mV of input ranges 0..4: ±10 V, ±5 V, ±2.5 V, 0..10 V, 0..5 V.
        static readonly double[] RangeLow = { -10000, -5000, -2500, 0, 0 };
        static readonly double[] RangeSpan = { 20000, 10000, 5000, 10000, 5000 };

        static double[] inputs;
        static PXI8305_PARA_AD para;
        static bool started;

        static bool Present() {
            return !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PXI8305_AI"));
        }

        public static int PXI8305_CreateDevice(int DeviceLgcID) {
            if (DeviceLgcID != 0 || !Present()) {
                return -1;
            }
            inputs = Array.ConvertAll(Environment.GetEnvironmentVariable("PXI8305_AI").Split(','), s => double.Parse(s, CultureInfo.InvariantCulture));
            return 1;
        }

        public static int PXI8305_InitDeviceProAD(IntPtr hDevice, ref PXI8305_PARA_AD pADPara) {
            para = pADPara;
            return 1;
        }

        public static int PXI8305_StartDeviceProAD(IntPtr hDevice) {
            started = true;
            return 1;
        }

        public static int PXI8305_GetDevStatusProAD(IntPtr hDevice, ref PXI8305_STATUS_AD pADStatus) {
            if (!Present()) {
                return 0;
            }
            pADStatus.bHalf = started ? 1 : 0;
            return 1;
        }

        // Fills nReadSizeWords words from ADBuffer on, channel FirstChannel..LastChannel in turn, each
        // coded in 13 bits for the range Init was given; a range outside 0..4 gives words of 0.
        public static unsafe bool PXI8305_ReadDeviceProAD_Half(IntPtr hDevice, ref ushort ADBuffer, int nReadSizeWords, ref int nRetSizeWords) {
            int range = para.InputRange;
            int channels = para.LastChannel - para.FirstChannel + 1;
            fixed (ushort* buffer = &ADBuffer) {
                for (int i = 0; i < nReadSizeWords; i++) {
                    int channel = para.FirstChannel + i % channels;
                    double mV = channel < inputs.Length ? inputs[channel] : 0;
                    double code = 0;
                    if (range >= 0 && range < RangeLow.Length) {
                        code = Math.Round((mV - RangeLow[range]) * 8192 / RangeSpan[range], MidpointRounding.AwayFromZero);
                    }
                    buffer[i] = (ushort)Math.Max(0, Math.Min(8191, code));
                }
            }
            nRetSizeWords = nReadSizeWords;
            return true;
        }

        public static int PXI8305_ReleaseDeviceProAD(IntPtr hDevice) {
            started = false;
            return 1;
        }

        public static int PXI8305_ReleaseDevice(IntPtr hDevice) {
            inputs = null;
            return 1;
        }
    }
}
