/*
 * A ViewPager whose swiping starts disabled. While PagingEnabled is false, both touch handling and
 * touch interception return false, so finger gestures do not change pages until
 * SetPagingEnabled(true) is called.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using AndroidX.ViewPager.Widget;

namespace Zaldenia.Android.Lists.Mvx;
    public class BaseViewPager : ViewPager
    {
        public bool PagingEnabled { get; private set; } = false;

        /// <summary>
        /// Used by the Android runtime when it wraps an existing Java instance of the view.
        /// </summary>
        protected BaseViewPager(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public BaseViewPager(Context context) : base(context)
        {
        }

        public void SetPagingEnabled(bool enabled)
        {
            PagingEnabled = enabled;
        }
        
        public override bool OnTouchEvent(MotionEvent e)
        {
            return PagingEnabled && base.OnTouchEvent(e);
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return PagingEnabled && base.OnInterceptTouchEvent(ev);
        }
    }
