/*
 * Base component for the models that tip views read. It provides a lazily created key/value store
 * that raises onValueChanged on every write, a time scale with its own change callback, and empty
 * virtual hooks for each state type, which subclasses override. Every callback goes through
 * _DispatchEvent, which logs in debug mode and invokes the delegate dynamically when one is set.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base data model for tips display
/// </summary>
public class GODataModel : MonoBehaviour
{
    public delegate void ValueChanged(int key, object oldValue, object newValue);
    public delegate void TimeScaleChangedHandler(GODataModel model, float oldValue, float newValue);
    /// <summary>
    /// Key under which FactoryDataModel returns its product buy descriptor.
    /// </summary>
    public const int PDB = 1;

    public ModelTypes modelType = ModelTypes.BaseModel;

    /// <summary>
    /// Created on the first SetValue. GetValue handles it still being null.
    /// </summary>
    private Dictionary<int, object> _data;
    private float _timeScale = 1.0f;

    private event GODataModel.ValueChanged _onValueChanged;
    private event GODataModel.TimeScaleChangedHandler _onTimeScaleChanged;

    public GODataModel.ValueChanged onValueChanged
    {
        get { return _onValueChanged; }
        set { _onValueChanged = value; }
    }

    public GODataModel.TimeScaleChangedHandler onTimeScaleChanged
    {
        get { return _onTimeScaleChanged; }
        set { _onTimeScaleChanged = value; }
    }

    virtual public List<string> texts
    {
        get { return new List<string>(); }
    }

    public float timeScale
    {
        get { return _timeScale; }
        // Unlike the subclass setters, this fires even when the new value equals the old one.
        set
        {
            float oldValue = _timeScale;
            _timeScale = value;
            this._DispatchEvent(this._onTimeScaleChanged, new object[] { this, oldValue, value }, "GODataModel.TimeScaleChangedHandler");
        }
    }

    public void SetValue(int key, object value)
    {
        if (_data == null)
        {
            _data = new Dictionary<int, object>();
        }

        // A new key reports null as its old value, so listeners cannot tell a fresh key from one
        // that held null.
        object oldValue = null;
        if (_data.ContainsKey(key))
        {
            oldValue = _data[key];
            _data[key] = value;
        }
        else
        {
            _data.Add(key, value);
        }

        // Raised on every write, including a write of the value already stored.
        this._FireValueChangedEvent(key, oldValue, value);
    }

    public virtual object GetValue(int key)
    {
        // Returns null both for a missing key and for a key stored as null.
        object result = null;
        if (_data != null)
        {
            _data.TryGetValue(key, out result);
        }

        return result;
    }

    /// <summary>
    /// These hooks do nothing here, and subclasses override only the state kinds they react to.
    /// </summary>
    public virtual void SetValue(RepinFruitReadyState state, bool activated)
    {
    }

    public virtual void SetValue(ConditionState state, bool activated)
    {
    }

    public virtual void SetValue(TimeState state, bool activated)
    {
    }

    public virtual void SetValue(ComposeState state, bool activated)
    {
    }

    public virtual void AddStatistic(ConditionState state, int count)
    {
    }

    public virtual void RemoveStatistic(ConditionState state, int count)
    {
    }

    protected void _FireValueChangedEvent(int key, object oldValue, object newValue)
    {
        this._DispatchEvent(this._onValueChanged, new object[] { key, oldValue, newValue }, "GODataModel.ValueChanged");
    }

    protected object _DispatchEvent(System.Delegate handler, object[] args, string dispatcherHandlerName)
    {
        // The name is logged even when no handler is attached. The method returns the handler's
        // result, or null when none is set.
        if (Service.ConfigurationService.instance.isDebugMode() == true)
        {
            Debug.Log(string.Concat(dispatcherHandlerName, " fired."));
        }

        if (handler != null)
        {
            return this._FireEvent(handler, args);
        }

        return null;
    }

    protected object _FireEvent(System.Delegate handler, object[] args)
    {
        if (Service.ConfigurationService.instance.isDebugMode() == true)
        {
            Debug.Log(string.Concat(handler.GetType().Name, " fired."));
        }

        // DynamicInvoke uses reflection, so an exception thrown by a listener arrives wrapped in a
        // TargetInvocationException.
        return handler.DynamicInvoke(args);
    }

    private void Awake()
    {
    }

    private void Start()
    {
    }
}
