// Test-only stand-ins for the WPF types that the link manager's view models name (Mono has no WPF).
// The Dispatcher queues what is posted to it; RunPending runs the queue, as the UI thread would.
using System;
using System.Collections.Generic;
using System.IO;

namespace System.Windows
{
    public enum Visibility { Visible, Hidden, Collapsed }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        /// <summary>
        /// One shared instance, so every caller of CurrentDispatcher, on any thread, posts to the
        /// same queue.
        /// </summary>
        private static readonly Dispatcher Current = new Dispatcher();
        private readonly Queue<Delegate> _queue = new Queue<Delegate>();

        public static Dispatcher CurrentDispatcher { get { return Current; } }

        /// <summary>
        /// Posted work does not run here; it waits for RunPending. Only the delegate is queued:
        /// args are dropped and null is returned, so only parameterless delegates can be posted.
        /// </summary>
        public object BeginInvoke(Delegate method, params object[] args)
        {
            lock (_queue) _queue.Enqueue(method);
            return null;
        }

        public object Invoke(Delegate method, params object[] args)
        {
            // Runs at once on the calling thread, unlike BeginInvoke.
            return method.DynamicInvoke(args);
        }

        public void Invoke(Action action)
        {
            action();
        }

        /// <summary>Runs what was posted, including what the posted work posts, until the queue is empty.</summary>
        public void RunPending()
        {
            while (true)
            {
                Delegate next;
                // The lock covers only the dequeue, so other threads can post while a delegate
                // runs. Work posted by running work is picked up by this loop.
                lock (_queue)
                {
                    if (_queue.Count == 0) return;
                    next = _queue.Dequeue();
                }
                next.DynamicInvoke();
            }
        }
    }
}

namespace System.Windows.Input
{
    public static class CommandManager
    {
        /// <summary>
        /// Does nothing, so commands are never requeried.
        /// </summary>
        public static void InvalidateRequerySuggested() { }
    }
}

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ValueConversionAttribute : Attribute
    {
        public ValueConversionAttribute(Type sourceType, Type targetType) { }
    }
}

namespace System.Windows.Controls
{
    public class ValidationResult
    {
        /// <summary>
        /// errorContent is discarded; only IsValid is kept.
        /// </summary>
        public ValidationResult(bool isValid, object errorContent) { IsValid = isValid; }
        public bool IsValid { get; private set; }
    }

    public abstract class ValidationRule
    {
        public abstract ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo);
    }
}

namespace System.Windows.Media.Imaging
{
    public enum BitmapCacheOption { Default, OnDemand, OnLoad, None }

    public class BitmapImage
    {
        public BitmapImage() { }
        public BitmapImage(Uri uri) { UriSource = uri; }
        public Uri UriSource { get; set; }
        public Stream StreamSource { get; set; }
        public BitmapCacheOption CacheOption { get; set; }
        public int DecodePixelHeight { get; set; }
        /// <summary>
        /// BeginInit and EndInit do nothing, so no image is ever loaded or decoded.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace System.Windows.Documents { }
namespace System.Windows.Media { }
namespace System.Windows.Media.Animation { }
