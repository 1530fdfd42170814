namespace SOLRELIO.GalreVik.Mobile.Common.Core
{
    public class Message
    {
        public Level Level { get; set; }
        public string Text { get; set; }
#if (!SHARED_DEV)
        public string AppName { get; set; }
        public string StackTrace { get; set; }
#endif
    }

    public enum Level
    {
        Warning,
        Information,
        Error
    }
}
