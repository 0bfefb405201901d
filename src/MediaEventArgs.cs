/*
 * Carries which lifecycle point a media frame reached (selected, set up, opened, removed, finished
 * or failed playback), as raised through MediaFrame.EventMedia.
 */
namespace ImageTouch {
    public class MediaEventArgs {
        public enum EndState {
            Active,     //枠を選択した
            Start,      // 枠の初期設定後
            Open,       // メディアを開いた
            Destroy,    // 枠を消去した
            Ended,      // 再生が終わった
            Failed,     // 再生に失敗した
        }

        public EndState State { get; private set; } 

        public MediaEventArgs( EndState state ) {
            State = state;
        }
    }
}
