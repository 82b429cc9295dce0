using System;
using UnityEngine;

/// <summary>
/// Unity에서 사용하는 Disposable class.
/// IDisposable 인터페이스를 implement한 클래스에서는
/// Dispose()를 구현할 때 SuppressFinalize()를 호출할 필요가 없습니다.
/// 따라서 클래스 사용자에게 Dispose() 함수 호출을 강제할 수 있는
/// Disposable 클래스를 사용해 IDisposable을 구현했습니다.
/// 이것은 생성자가 1번만 실행되도록 강제할 수 있는 Singleton 클래스와 비슷합니다.
/// Dispose()를 구현하고 있는 클래스에서 SafeHandle을 사용하지 않으면
/// DisposeUnManaged(bool one) 함수 구현하지 않아도 됩니다.
/// 이 클래스는 언제든 위 상황이 변경되면 수정될 수 있습니다.
/// </summary>
public abstract class Disposable : IDisposable
{
    protected bool IsDisposed = false;

    protected Disposable()
    {
        Debug.Log($"<color=red>{"constructor is called in " + this.GetType().Name}</color>");
    }

    private void Dispose(bool isFromFinalizer)
    {
        if (IsDisposed)
        {
            return;
        }

        if (!isFromFinalizer)
        {
            DisposeManaged();
        }

        // The flag is true when called through Dispose() and false from the finalizer.
        DisposeUnManaged(!isFromFinalizer);

        // Set only after both hooks return, so later calls exit early. If a hook throws, the flag
        // stays false.
        IsDisposed = true;
    }

    protected virtual void DisposeManaged() { }

    protected virtual void DisposeUnManaged(bool isCalledFromMainThread) { }

    public virtual void Dispose()
    {
        Debug.Log($"<color=red>{"dispose is called in " + this.GetType().Name}</color>");
        Dispose(false);
        // Stops the finalizer from running a second pass after an explicit Dispose.
        GC.SuppressFinalize(this);
    }

    ~Disposable()
    {
        Debug.Log($"<color=red>{"finalizer is called in " + this.GetType().Name}</color>");
        Dispose(true);
    }
}
