using System;
using System.Reflection;

namespace DependDB.Util.Messaging
{
  /// <summary>
  /// Holds a delegate either strongly or through a weak reference to its target, so a subscription
  /// does not keep its subscriber alive. Target is null once a weakly held target was collected.
  /// </summary>
  public class DelegateReference
  {
    private readonly Delegate _delegate;
    private readonly WeakReference _weakTarget;
    private readonly MethodInfo _method;
    private readonly Type _delegateType;

    public DelegateReference(Delegate target, bool keepReferenceAlive)
    {
      ArgumentUtility.CheckNotNull("target", target);

      if (keepReferenceAlive || target.Target == null)
      {
        _delegate = target;
      }
      else
      {
        _weakTarget = new WeakReference(target.Target);
        _method = target.Method;
        _delegateType = target.GetType();
      }
    }

    public Delegate Target
    {
      get
      {
        if (_delegate != null)
          return _delegate;
        object target = _weakTarget.Target;
        return target == null ? null : Delegate.CreateDelegate(_delegateType, target, _method);
      }
    }
  }
}
