#region Using Statements
using System;
using System.Collections;
using System.Collections.Generic;
#endregion

namespace DRAVEVIO.Robotics
{
  /// <summary>
  /// Reusable object pool.
  /// </summary>
  /// <typeparam name="TObject">the pooled object</typeparam>
  /// <typeparam name="TBindArg">the object's bind arg type</typeparam>
  public class ObjectPool<TObject, TBindArg> : IObjectPool<TObject, TBindArg>
    where TObject : class
  {
    #region Fields

    /// <summary>
    /// Indicator for whether the instance has been disposed.
    /// </summary>
    private bool _disposed;
    /// <summary>
    /// The factory to produce the pooled object; a factory is mandatory.
    /// </summary>
    private PoolFactory<TObject, TBindArg> _factory;
    /// <summary>
    /// The pool of objects.
    /// </summary>
    private Queue<IPoolable<TBindArg>> _objects;
    /// <summary>
    /// The maximum pool size.
    /// </summary>
    private int _max;

    #endregion

    #region Construction and destruction

    /// <summary>
    /// Initializes a new instance of the <see cref="ObjectPool{TObject,TBindArg}"/> class.
    /// </summary>
    /// <param name="max">the maximum pool size</param>
    /// <param name="factory">the pool's object factory</param>
    public ObjectPool(int max, PoolFactory<TObject, TBindArg> factory)
      : this(max)
    {
      // this(max) runs first, so an invalid size throws before any factory is registered.
      RegisterFactory(factory);
    }

    /// <summary>
    /// Initializes a new instance of the ObjectPool 
    /// class with a specific max capacity.
    /// </summary>
    /// <param name="max">max capacity</param>
    /// <exception cref="ArgumentOutOfRangeException">the size is zero or negative</exception>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Reviewed")]
    public ObjectPool(int max)
    {
      // Zero or negative sizes throw. max is both the queue's initial capacity and the largest
      // number of idle objects kept.
      if (max <= 0)
      {
        throw new ArgumentOutOfRangeException("max");
      }

      this._objects = new Queue<IPoolable<TBindArg>>(max);
      this._max = max;
    }

    /// <summary>
    /// Disposes of the object pool
    /// </summary>
    public void Dispose()
    {
      // The flag is set first so that later pool calls throw ObjectDisposedException. Queued
      // objects were already unbound by Enqueue, so they are destroyed without calling Unbind
      // again. Objects handed out are not tracked here.
      _disposed = true;

      while (_objects.Count > 0)
      {
        this.Destroy(_objects.Dequeue(), false);
      }
    }

    #endregion

    #region IObjectPool<TObject,TBindArg> implementation

    /// <summary>
    /// Gets an object from the pool. 
    /// If the pool is empty then a new object is created.
    /// </summary>
    /// <param name="arg">The bind argument.</param>
    /// <returns>the object that was requested from the pool</returns>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Verified")]
    public TObject GetObject(TBindArg arg)
    {
      DemandValidObject();
      TObject result;
      // The lock on this serialises queue access. The oldest idle object is reused first, and the
      // factory is called only when the queue is empty.
      lock (this)
      {
        // Do I already have an object in the queue?
        result = _objects.Count > 0 ? this.Dequeue(arg) : this.Create(arg);
      }
      return result;
    }

    #endregion

    #region IRecycle implementation

    /// <summary>
    /// Places an object back in the pool.
    /// If the pool is full then the object is destroyed
    /// </summary>
    /// <param name="obj"></param>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Verified")]
    public void Recycle(object obj)
    {
      DemandValidObject();
      // A non-TObject throws InvalidCastException. A null obj passes the cast but then fails in
      // Poolable with InvalidOperationException.
      TObject disponse = (TObject)obj;

      lock (this)
      {
        IPoolable<TBindArg> poolable = this.Poolable(disponse);

        // At most _max idle objects are kept. A surplus object is unbound and disposed instead of
        // being queued.
        if (_objects.Count < _max)
        {
          this.Enqueue(poolable);
        }
        else
        {
          this.Destroy(poolable, true);
        }
      }
    }

    #endregion

    #region IObjectPool<TObject,TBindArg> implementation

    /// <summary>
    /// Registers the object factory for this pool.
    /// </summary>
    /// <param name="factory">the object factory</param>
    /// <remarks>You must call RegisterFactory before using GetObject if you didn't 
    /// pass an object factory to the pool's constructor</remarks>
    public void RegisterFactory(PoolFactory<TObject, TBindArg> factory)
    {
      DemandValidObject();
      // This can replace an existing factory. Only objects created afterwards use the new one, and
      // queued objects stay in use.
      _factory = factory;
    }

    #endregion
    #region Private methods

    /// <summary>
    /// Creates a new object.
    /// </summary>
    /// <param name="arg">arg</param>
    /// <returns>object that was created</returns>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Verified")]
    private TObject Create(TBindArg arg)
    {
      // Without a factory, creating an object throws. Reusing a queued object never needs the
      // factory.
      if (_factory == null)
      {
        throw new InvalidOperationException();
      }

      TObject result = _factory.Invoke(arg);
      // The new object must implement IPoolable<TBindArg>. Binding it to this pool lets it be
      // recycled later.
      this.Poolable(result).BindPool(this);

      return result;
    }

    /// <summary>
    /// Demands that the instance has not been disposed.
    /// </summary>
    /// <exception cref="ObjectDisposedException">Is thrown in the event that the instance has been disposed.</exception>
    private void DemandValidObject()
    {
      if (_disposed)
      {
        throw new ObjectDisposedException(this.GetType().FullName);
      }
    }

    /// <summary>
    /// Destroys an object (does not queue it).
    /// </summary>
    /// <param name="obj">the object to destroy</param>
    private void Destroy(IPoolable<TBindArg> obj, bool unbind)
    {
      // The teardown order is argument first (when requested), then pool, then Dispose.
      if (unbind)
      {
        obj.Unbind();
      }

      obj.UnbindPool();
      obj.Dispose();
    }

    /// <summary>
    /// Dequeues an object from the queue.
    /// </summary>
    /// <returns>the object at the front of the queue</returns>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Verified")]
    private TObject Dequeue(TBindArg arg)
    {
      IPoolable<TBindArg> obj = _objects.Dequeue();
      // Queued objects are held unbound, so each one is bound to the new arg before it is handed
      // out.
      obj.Bind(arg);

      return (TObject)obj;
    }

    /// <summary>
    /// Enqueues an object back into the queue
    /// </summary>
    /// <param name="obj">the object that is to be enqueued at the end of the queue</param>
    private void Enqueue(IPoolable<TBindArg> obj)
    {
      // The object is unbound before queueing, so an idle object holds no bind argument.
      obj.Unbind();
      _objects.Enqueue(obj);
    }

    /// <summary>
    /// Gets an IPoolable object from the specified one.
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    private IPoolable<TBindArg> Poolable(TObject obj)
    {
      // Null, or an object that does not implement IPoolable<TBindArg>, is rejected with
      // InvalidOperationException.
      IPoolable<TBindArg> poolable = obj as IPoolable<TBindArg>;

      if (poolable == null)
      {
        throw new InvalidOperationException();
      }

      return poolable;
    }

    #endregion
  }

} // namespace
