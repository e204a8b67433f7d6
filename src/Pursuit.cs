using UnityEngine;

public class Pursuit : ISteering
{
    protected Transform _self;
    protected Rigidbody _target;
    public float TimePrediction
    {
        get { return _timePrediction; }
        set { _timePrediction = value; }
    }
    private float _timePrediction = 0.5f;
    private float _errorRange = 0.1f;

    public Pursuit(Transform self, Rigidbody target, float timePrediction, float errorRange)
    {
        _self = self;
        _target = target;
        _timePrediction = timePrediction;
        _errorRange = errorRange;
    }

    public Pursuit(Transform self, Rigidbody target, float errorRange = 0)
    {
        _self = self;
        _target = target;
        _errorRange = errorRange;
    }

    /// <summary>
    /// With two arguments C# picks this overload over the one with an optional parameter, so
    /// TimePrediction stays 0.5 and the error range stays 0.1.
    /// </summary>
    public Pursuit(Transform self, Rigidbody target)
    {
        _self = self;
        _target = target;
    }

    /// <summary>
    /// toPredicted points at where the target will be after TimePrediction seconds and toCurrent
    /// at where it is now. Neither is normalized.
    /// </summary>
    public virtual Vector3 GetDir()
    {
        if (_target == null)
        {
            return Vector3.zero;
        }

        var toPredicted = _target.position + _target.linearVelocity * _timePrediction - _self.position;
        var toCurrent = _target.position - _self.position;

        // If the predicted point falls behind or beside the current one, chase the current
        // position. Example: target at (10,0,0) moving (-30,0,0) with prediction 0.5 gives
        // toPredicted = (-5,0,0) and toCurrent = (10,0,0), dot -50.
        if (Vector3.Dot(toPredicted, toCurrent) < _errorRange)
        {
            return toCurrent;
        }
        return toPredicted;
    }
}
