/*
 * Holds a video card's name and memory size in mutable internal properties backed by private
 * fields, with no validation.
 */
namespace Core
{
    class VideoCard
    {
        private string videoCardName;
        internal string VideoCardName
        {
            get { return videoCardName; }
            set { videoCardName = value; }
        }

        private int videoMemorySize;
        internal int VideoMemorySize
        {
            get { return videoMemorySize; }
            set { videoMemorySize = value; }
        }
    }
}
