// Plain stand-in for UniRx, not the library: reactive properties and button streams, handed on to
// System.Reactive's subjects.
using System;
using System.Reactive.Subjects;
using UnityEngine;
using UnityEngine.UI;

namespace UniRx
{
    public struct Unit { }

    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        T Value { get; }
    }

    /// <summary>Notifies on change, and at once with the current value on Subscribe.</summary>
    public class ReactiveProperty<T> : IReadOnlyReactiveProperty<T>
    {
        readonly BehaviorSubject<T> _subject;
        public ReactiveProperty(T initialValue) => _subject = new BehaviorSubject<T>(initialValue);
        public T Value
        {
            get => _subject.Value;
            set { if (!Equals(_subject.Value, value)) _subject.OnNext(value); }
        }
        public IDisposable Subscribe(IObserver<T> observer) => _subject.Subscribe(observer);
    }

    public static class UniRxExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) =>
            ObservableExtensions.Subscribe(source, onNext);

        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            component._disposables.Add(disposable);
            return disposable;
        }

        public static IObservable<Unit> OnClickAsObservable(this Button button)
        {
            var clicks = new Subject<Unit>();
            button.onClick.AddListener(() => clicks.OnNext(default));
            return clicks;
        }
    }
}
