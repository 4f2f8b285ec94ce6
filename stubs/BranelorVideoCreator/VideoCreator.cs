// Stand-in for BranelorVideoCreator, the maker's video encoder (a wrapper around the Windows codecs), which
// can't be had here. It hands the frames the callers add on to ffmpeg (found on the PATH) through FFMpegCore:
// raw BGRA frames at the settings' input frame rate in, the MP4 file given to Initialize out, encoded with
// x264 at the settings' output size and frame rate; Stop ends the input and waits until the file is written.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using FFMpegCore;
using FFMpegCore.Pipes;

namespace BranelorVideoCreator
{
    public class VideoCreatorSettings
    {
        public enum enCodec
        {
            VIDEO_CODEC_X264,
        }

        public enum enFormat
        {
            VIDEO_FORMAT_MP4,
        }

        public enFormat Format { get; set; }
        public enCodec Codec { get; set; }
        public int InputFrameRate { get; set; }
        public int InputFrameRateDenom { get; set; } = 1;
        public int OutputFrameRate { get; set; }
        public Size OutputSize { get; set; }
    }

    public static class CodecFormatChecker
    {
        public static IEnumerable<Tuple<VideoCreatorSettings.enCodec, VideoCreatorSettings.enFormat>> GetWin7CompatibleCombinations()
        {
            return new List<Tuple<VideoCreatorSettings.enCodec, VideoCreatorSettings.enFormat>>
            {
                Tuple.Create(VideoCreatorSettings.enCodec.VIDEO_CODEC_X264, VideoCreatorSettings.enFormat.VIDEO_FORMAT_MP4),
            };
        }
    }

    public class VideoCreator
    {
        public VideoCreatorSettings Settings { get; } = new VideoCreatorSettings();
        private string fileName;
        private bool running;
        private BlockingCollection<IVideoFrame> frames;
        private Task<bool> encoder;

        public VideoCreator(bool debug)
        {
        }

        public void Initialize(string file)
        {
            fileName = file;
        }

        public void Start()
        {
            frames = new BlockingCollection<IVideoFrame>();
            running = true;
        }

        public void Add(Bitmap frame)
        {
            if (running)
            {
                frames.Add(new BitmapFrame(frame));
                // the pipe source reads the first frame for the input's size, so the encoder starts once it is there
                if (encoder == null)
                {
                    var source = new RawVideoPipeSource(frames.GetConsumingEnumerable())
                    {
                        FrameRate = (double)Settings.InputFrameRate / Settings.InputFrameRateDenom
                    };
                    encoder = Task.Run(() => FFMpegArguments.FromPipeInput(source)
                        .OutputToFile(fileName, true, options => options
                            .WithVideoCodec("libx264")
                            .ForceFormat("mp4")
                            .ForcePixelFormat("yuv420p")
                            .Resize(Settings.OutputSize.Width, Settings.OutputSize.Height)
                            .WithFramerate(Settings.OutputFrameRate))
                        .ProcessAsynchronously());
                }
            }
        }

        public void Stop()
        {
            if (running)
            {
                running = false;
                frames.CompleteAdding();
                encoder?.Wait();
                encoder = null;
            }
        }

        // a copy of a frame's pixels, which the caller disposes once it is added
        private class BitmapFrame : IVideoFrame
        {
            private readonly byte[] pixels;

            public BitmapFrame(Bitmap bitmap)
            {
                Width = bitmap.Width;
                Height = bitmap.Height;
                BitmapData data = bitmap.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                pixels = new byte[data.Stride * Height];
                Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
                bitmap.UnlockBits(data);
            }

            public int Width { get; private set; }
            public int Height { get; private set; }
            public string Format { get { return "bgra"; } }

            public void Serialize(Stream pipe)
            {
                pipe.Write(pixels, 0, pixels.Length);
            }

            public Task SerializeAsync(Stream pipe, CancellationToken token)
            {
                return pipe.WriteAsync(pixels, 0, pixels.Length, token);
            }
        }
    }
}
