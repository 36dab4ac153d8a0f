using System;

namespace DICOMViewLibrary
{
    /// <summary>
    ///     Parameters of the cine play: frame rate, frame and loop times, loop mode and direction.</summary>
    public class CineParameters
    {
        private int _FramesCount;
        private int _CurrentFrameRate = 1;

        /// <summary>
        ///     Is cine playing now.</summary>
        public bool Playing = false;

        /// <summary>
        ///     What to do at the end of the loop.</summary>
        public LoopMode CurrentLoopMode = LoopMode.StartOver;

        /// <summary>
        ///     Direction of the play.</summary>
        public CineAction CurrentCineAction = CineAction.Next;

        /// <param name="FramesCount">
        ///     Number of frames in the loop.</param>
        public CineParameters(int FramesCount)
        {
            _FramesCount = Math.Max(1, FramesCount);
        }

        /// <summary>
        ///     Gets or sets frames per second.</summary>
        public int CurrentFrameRate
        {
            get
            {
                return _CurrentFrameRate;
            }
            set
            {
                _CurrentFrameRate = Math.Max(1, value);
            }
        }

        /// <summary>
        ///     Gets time of one frame in milliseconds.</summary>
        public double CurrentFrameTime
        {
            get
            {
                return 1000.0 / _CurrentFrameRate;
            }
        }

        /// <summary>
        ///     Gets time of the whole loop in milliseconds.</summary>
        public double CurrentLoopTime
        {
            get
            {
                return _FramesCount * CurrentFrameTime;
            }
        }
    }
}
