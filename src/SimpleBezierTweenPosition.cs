/*
 * Moves a transform's local position along a Bézier curve built from a list of points, which can
 * be read from a list of transforms. Play resets the elapsed time and starts. Update, or a manual
 * OnUpdate call, adds time, turns it into a 0–1 factor, reshapes it with animationCurve and
 * evaluates GetPosition2. When the factor reaches 1, OnFinish stops the animation and fires the
 * callback. Begin reuses or adds the component on a target and starts it, and gizmos trace the
 * curve.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


public class SimpleBezierTweenPosition : MonoBehaviour {

    public Color GizmoColor = Color.white;
    /// <summary>
    /// Number of steps the curve is split into when the gizmo is drawn.
    /// </summary>
    public int GizmoResolution = 120;


    /// <summary>
    /// Transform that is moved; when it is null, mTarget falls back to this component's own
    /// transform.
    /// </summary>
    public Transform target;
    public float duration = 1f;
    /// <summary>
    /// When set, OnUpdate and OnDrawGizmos re-read posTransList, so moving the control transforms
    /// reshapes the path while it plays.
    /// </summary>
    public bool realtimeTransCheck;
    public bool playOnStart;
    /// <summary>
    /// When set, Update does nothing and the caller must drive the animation through OnUpdate.
    /// </summary>
    public bool manualUpdate;
    /// <summary>
    /// Remaps the normalized time before it is evaluated; the linear default keeps the curve
    /// parameter moving at a constant rate.
    /// </summary>
    public AnimationCurve animationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    public float speed = 1f;

    [System.NonSerialized]
    protected List<Vector3> posList = new List<Vector3>();
    public List<Transform> posTransList = new List<Transform>();

    protected Vector3 pos = Vector3.zero;

    protected Action onFinished;

    /// <summary>
    /// Total time elapsed since the last reset, not the time of one frame.
    /// </summary>
    protected float deltaTime;
    protected Transform trans;

    /// <summary>
    /// True while playing; Pause, Stop and OnFinish clear it.
    /// </summary>
    protected bool animFlg;




    /// <summary>
    /// The getter turns elapsed time into a 0–1 value: 0.3 s of a 1.2 s duration gives 0.25. The
    /// setter clamps and stores it back as time.
    /// </summary>
    protected float factor {
        get {
            return Mathf.Clamp01(deltaTime / duration);
        }
        set {
            float f = Mathf.Clamp01(value);
            this.deltaTime = duration * f;
        }
    }

    protected float mFactor {
        get {
            return this.animationCurve.Evaluate(factor);
        }
    }

    protected Transform mTarget {
        get {
            if( target != null ) {
                return this.target;
            }
            if( this.trans == null ) {
                this.trans = this.transform;
            }
            return this.trans;
        }
    }

    public bool isFinish {
        get {
            // The exact compare works because Clamp01 returns exactly 1 once the elapsed time
            // reaches duration.
            return factor == 1f;
        }
    }

    public bool isDraw {
        get {

            // Gizmos need at least three transforms and a point list of the same length.
            if( this.posTransList == null || this.posTransList.Count < 3 ) {
                return false;
            }
            if( this.posList == null || this.posList.Count != this.posTransList.Count ) {
                return false;
            }

            return true;
        }
    }




    protected virtual void Start() {
        // Turns the component off so Update stops until Play turns it back on.
        if( this.playOnStart == false || this.posTransList == null || this.posTransList.Count == 0 ) {
            this.enabled = false;
            return;
        }

        if( this.posList == null || this.posList.Count == 0 ) {
            UpdatePositionList();
        }

        Play();
    }

    protected virtual void Update() {

        if( animFlg == false ) return;
        if( manualUpdate ) return;

        OnUpdate(Time.deltaTime);
    }


    /// <summary>
    /// A negative argument means use the frame time; Play passes 0 to place the target without
    /// advancing.
    /// </summary>
    public virtual void OnUpdate(float deltaTime = -1f) {

        if( realtimeTransCheck ) {
            UpdatePositionList();
        }

        if( deltaTime < 0 ) {
            deltaTime = Time.deltaTime;
        }

        this.deltaTime += deltaTime;

        // Writes localPosition, so the points are in the space of the target's parent.
        mTarget.localPosition = GetPosition2(this.mFactor);

        if( isFinish ) {
            OnFinish();
        }
    }

    /// <summary>
    /// Piecewise curve: the factor chooses a segment of equal width and blends three points in a
    /// row. With 4 points the width is 1/3, and a factor of 0.5 gives u = 1 and t = (0.5 - 0.333) *
    /// 3 = 0.5, using points 1, 2 and 3.
    /// </summary>
    public virtual Vector3 GetPosition(float factor) {

        if (factor==0f) {
            return this.posList[0];
        }

        if( factor >= 1f ) {
            return this.posList[this.posList.Count - 1];
        }

        float interval = 1f / (this.posList.Count - 1);
        int u = (int)(factor / interval);
        float partT = (float)(interval * u);

        float t = factor - partT;
        t *= (this.posList.Count - 1);
        try {
            Vector3 p0 = this.posList[u];
            Vector3 p1 = this.posList[u + 1];
            Vector3 p2 = this.posList[u + 1];
            if (u + 2 < this.posList.Count) {
                p2 = this.posList[u + 2];
            }

            // Q = 座標とベクトルの演算
            Vector3 Q = p1 - p0;
            Q *= t;
            // R = 座標とベクトルの演算
            Vector3 R = p2 - p1;
            R *= t;
            // S runs between the two interpolated points, so p0 + Q + S * t is the quadratic
            // Bézier point; in the last segment p2 repeats p1.
            Vector3 S = (p1 + R) - (p0 + Q);
            // P = Q + ベクトルの先端座標
            this.pos = (p0 + Q) + (S * t);
        }
        catch(Exception e) {
            Debug.Log(e.Message);
        }


        return pos;
    }

    /// <summary>
    /// De Casteljau evaluation: each pass replaces n points with n - 1 points blended by the
    /// factor, until two remain. Three points A, B, C at 0.5 give A/4 + B/2 + C/4. The curve passes
    /// through only the first and last points.
    /// </summary>
    public virtual Vector3 GetPosition2(float factor) {

        if( factor == 0f ) {
            return this.posList[0];
        }

        if( factor >= 1f ) {
            return this.posList[this.posList.Count - 1];
        }

        // A single point gives no curve here, so the start position is returned.
        if( this.posList.Count < 2 ) {
            return this.posList[0];
        }


        // copy
        var ppos = new List<Vector3>(this.posList);

        var pList = new List<Vector3>();
        var pos = this.posList[0];
        while (ppos.Count > 2) {
            pList.Clear();
            for (int i = 0; i < ppos.Count - 1; ++i) {
                var s = ppos[i];
                var e = ppos[i + 1];
                var p = s + (e-s) * factor;
                pList.Add(p);
            }
            ppos = new List<Vector3>(pList);
        }

        pos = ppos[0] + (ppos[1] - ppos[0]) * factor;
        return pos;
    }

    public virtual void Reset() {
        // Sets the elapsed time to zero, so the next update starts at the first point.
        this.factor = 0;
        this.pos = this.posList[0];
    }

    /// <summary>
    /// Sets enabled again, because Start may have cleared it, and replaces any stored callback.
    /// </summary>
    public virtual void Play(bool reset = true, Action onFinished = null) {
        this.enabled = true;
        this.onFinished = onFinished;
        if( this.posList == null || this.posList.Count == 0 ) {
            animFlg = false;
            return;
        }

        if( reset ) {
            this.Reset();
        }
        animFlg = true;

        // Places the target at its current point at once, before the next frame.
        OnUpdate(0);
    }

    /// <summary>
    /// Each overload below can replace the points or the target and then forwards; a null or empty
    /// list keeps the current points.
    /// </summary>
    public virtual void Play(List<Vector3> list, bool reset = true, Action onFinished = null) {
        if (list!=null && list.Count > 0) {
            SetPositionList(list);
        }
        this.Play(reset, onFinished);
    }

    public virtual void Play(List<Transform> list, bool reset = true, Action onFinished = null) {
        if( list != null && list.Count > 0 ) {
            SetPositionList(list);
        }
        this.Play(reset, onFinished);
    }

    public virtual void Play(Transform target, bool reset = true, Action onFinished = null) {
        if( target != null ) {
            this.target = target;
        }
        this.Play(reset, onFinished);
    }

    public virtual void Play(Transform target, List<Vector3> list, bool reset = true, Action onFinished = null) {
        if( target != null ) {
            this.target = target;
        }
        this.Play(list, reset, onFinished);
    }

    public virtual void Play(Transform target, List<Transform> list, bool reset = true, Action onFinished = null) {
        if( target != null ) {
            this.target = target;
        }
        this.Play(list, reset, onFinished);
    }


    public virtual void Pause() {
        animFlg = false;
    }

    /// <summary>
    /// Unlike Pause, this also disables the component; Play(false) resumes from the current time.
    /// </summary>
    public virtual void Stop() {
        this.animFlg = false;
        this.enabled = false;
    }


    /// <summary>
    /// The callback is cleared before it runs, so it fires only once per Play.
    /// </summary>
    protected virtual void OnFinish() {
        var callback = onFinished;
        onFinished = null;
        animFlg = false;
        if (callback != null) {
            callback();
        }
    }


    public virtual void SetPositionList(List<Vector3> list) {
        // Copies the list, so later edits to the caller's list do not change the path.
        this.posList = new List<Vector3>(list);
    }

    public virtual void SetPositionList(List<Transform> list) {
        this.posTransList = new List<Transform>(list);
        this.UpdatePositionList();
    }

    /// <summary>
    /// When the counts differ, the list is cleared and refilled. Null transforms are skipped, so 4
    /// transforms with one null give 3 points, and isDraw then returns false.
    /// </summary>
    public virtual void UpdatePositionList() {
        if (posTransList==null) return;
        if (posTransList == null || posTransList.Count == 0) return;
        if (posList == null) posList = new List<Vector3>();
        if (this.posTransList.Count != this.posList.Count) {
            this.posList.Clear();
        }

        int i = 0;
        foreach( var trans in posTransList ) {
            if (trans==null) {
                continue;
            }
            if (posList.Count<=i) {
                posList.Add(Vector3.zero);
            }
            posList[i] = trans.localPosition;
            i++;
        }
    }


    protected virtual void OnDrawGizmos() {
        if (this.enabled == false) {
            return;
        }
        if (this.realtimeTransCheck) {
            this.UpdatePositionList();
        }
        if (!isDraw) {
            return;
        }
        Color cc = Gizmos.color;
        Gizmos.color = GizmoColor;
        // Points are scaled by the x of lossyScale and drawn with no added offset.
        float scale = base.transform.lossyScale.x;
        Vector3 prev = GetPosition2(0);
        prev *= scale;
        for (int i = 1; i < this.GizmoResolution; i++) {
            // Samples at steps of 1 / GizmoResolution; 120 gives steps of 1/120.
            float ratio = (1f / GizmoResolution) * i;
            Vector3 step = GetPosition2(ratio);
            step *= scale;
            Gizmos.DrawLine(prev, step);
            prev = step;
        }
        Gizmos.color = cc;
    }


    /// <summary>
    /// Reuses a component already on target or adds one, then plays from the start over the given
    /// duration.
    /// </summary>
    static public SimpleBezierTweenPosition Begin(Transform target, List<Transform> list, float duration, Action onFinished=null) {
        var comp = target.GetComponent<SimpleBezierTweenPosition>();
        if(comp==null) {
            comp = target.gameObject.AddComponent<SimpleBezierTweenPosition>();
        }
        comp.target = target;
        comp.duration = duration;
        comp.Play(list, true, onFinished);
        return comp;
    }

    static public SimpleBezierTweenPosition Begin(Transform target, List<Vector3> list, float duration, Action onFinished = null) {
        var comp = target.GetComponent<SimpleBezierTweenPosition>();
        if( comp == null ) {
            comp = target.gameObject.AddComponent<SimpleBezierTweenPosition>();
        }
        comp.target = target;
        comp.duration = duration;
        comp.Play(list, true, onFinished);
        return comp;
    }
}
