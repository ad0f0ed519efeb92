// Stand-in for PodCasts (another product): no video editor and no window; Show starts a publish session, Dispose ends it.
using System;
using PodCasts.Infrastructure.Skylark;

namespace PodCasts.Infrastructure.Skylark
{
    public class SkylarkService
    {
    }
}

namespace PodCasts.Publish
{
    public class PublishWindowService : IDisposable
    {
        private readonly Action _onStart;
        private readonly Action _onStop;
        private bool _started;

        public PublishWindowService(SkylarkService video_editor_adapter, Action on_start, Action on_stop)
        {
            _onStart = on_start;
            _onStop = on_stop;
        }

        public void Show()
        {
            _started = true;
            _onStart();
        }

        public void Dispose()
        {
            if (!_started) return;
            _started = false;
            _onStop();
        }
    }
}
