// Stand-in for BranelorVideoCreator, the maker's video encoder (a wrapper around the Windows codecs), which
// can't be had here. It takes the settings, the output file and the frames the callers hand it, counts the
// frames, and writes no video.
using System;
using System.Collections.Generic;
using System.Drawing;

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
        private int frameCount;

        public VideoCreator(bool debug)
        {
        }

        public void Initialize(string file)
        {
            fileName = file;
            frameCount = 0;
        }

        public void Start()
        {
            running = true;
        }

        public void Add(Bitmap frame)
        {
            if (running)
            {
                frameCount++;
            }
        }

        public void Stop()
        {
            running = false;
        }
    }
}
