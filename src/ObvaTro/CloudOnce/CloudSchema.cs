/*
 * Binds named values to local encrypted preferences on top of CloudData. CloudValueType routes
 * local writes and reads through an injected setter/getter pair. The observable variants keep the
 * value inside an observable wrapper. The daily variant resets the value to its default once a day
 * has passed since the last write, and can track a cooldown. CloudGenPoint regenerates points over
 * time up to a cap, measuring from a stored cycle start time.
 */
namespace ObvaTro.CloudOnce
{
  using System;

  using UnityEngine;
  using UnityEngine.Events;
  using UnityEngine.SocialPlatforms;

  using Syleto.Obnenor;

  #region 값
  public abstract class CloudValueType<T> : CloudData<T>
  {
    /// <summary>
    /// Holds the local write delegate, called with the key and the value.
    /// </summary>
    protected EventEx.Type<string, T> m_localPusher;
    /// <summary>
    /// Holds the local read delegate, called with the key and a fallback value; it returns the
    /// value read.
    /// </summary>
    protected EventEx.TypeCheck<T , string, T> m_localPuller;
    
    public CloudValueType(string key, PersistenceType type, T newValue, T defaultValue, EventEx.On<string, T> localPusher, EventEx.Check<T, string, T> localPuller) : base(key, type, newValue, defaultValue) {
      m_localPusher.Set(localPusher);
      m_localPuller.Set(localPuller);
    }

    protected override void PushLocal() {
      // Writes the current value under this key.
      m_localPusher.Call(key, value);
    }

    protected override void PullLocal() {
      // Passes the current value as the fallback, so the value stays unchanged when nothing is
      // stored.
      value = m_localPuller.Call(key, value);
    }
  }
  #endregion

  #region 시간
  public class CloudValueDateTime : CloudValueType<DateTime>
  {
    public CloudValueDateTime(string key, PersistenceType type, DateTime value, DateTime defaultValue = default) : base(key, type, value, defaultValue, PushLocalDateTime, PullLocalDateTime)
    {
    }

    public static void PushLocalDateTime(string newKey, DateTime newValue)
    {
      // Stored as a tick count, so the instant round-trips exactly. The DateTime Kind is not kept,
      // and values read back are Unspecified.
      EncryptPrefs.SetLong(newKey, newValue.Ticks);
    }

    public static DateTime PullLocalDateTime(string newKey, DateTime defaultValue)
    {
      // The default's ticks are the fallback; with DateTime.MinValue that is 0 ticks, which reads
      // back as MinValue.
      return new DateTime(EncryptPrefs.GetLong(newKey, defaultValue.Ticks));
    }
  }
  #endregion

  #region Observable
  public abstract class CloudObservableValue<TValue, TEncrypt, TObserverable> : CloudValueType<TValue>
    where TValue : struct
    where TEncrypt : ObvaTro.EncryptType.IEncryptor<TValue>
    where TObserverable : ObservableType.ObservableType<TValue, TEncrypt, TObserverable>, new() {

    /// <summary>
    /// The value lives only in this observer; the override below sends every get and set through
    /// it.
    /// </summary>
    [SerializeField] TObserverable m_observer = new TObserverable();
    #region 값
    public override TValue value {
      get => m_observer.Value;
      set => m_observer.Value = value;
    }
    #endregion


    #region Observer 데이터
    public TObserverable observer => m_observer;
    #endregion
    
    public CloudObservableValue(string key, PersistenceType type, TValue value, TValue defaultValue, EventEx.On<string, TValue> localPusher, EventEx.Check<TValue, string, TValue> localPuller) : base(key, type, value, defaultValue, localPusher, localPuller) {
    }
  }

  [Serializable]
  public class CloudObEncBool : CloudObservableValue<bool, ObvaTro.EncryptType.EncBool, ObservableType.ObEncBool>
  {
    /// <summary>
    /// EncryptPrefs.SetBool and GetBool are converted from method groups into the local pusher and
    /// puller.
    /// </summary>
    public CloudObEncBool(string key, PersistenceType type, bool value, bool defaultValue = default) : base(key, type, value, defaultValue, EncryptPrefs.SetBool, EncryptPrefs.GetBool)
    {
    }
  }
  
  [Serializable]
  public class CloudObEncInt : CloudObservableValue<int, ObvaTro.EncryptType.EncInt, ObservableType.ObEncInt>
  {
    public CloudObEncInt(string key, PersistenceType type, int value, int defaultValue = default) : base(key, type, value, defaultValue, EncryptPrefs.SetInt, EncryptPrefs.GetInt)
    {
    }
  }

  [Serializable]
  public class CloudObEncFloat : CloudObservableValue<float, ObvaTro.EncryptType.EncFloat, ObservableType.ObEncFloat>
  {
    public CloudObEncFloat(string key, PersistenceType type, float value, float defaultValue = default) : base(key, type, value, defaultValue, EncryptPrefs.SetFloat, EncryptPrefs.GetFloat)
    {
    }
  }

  [Serializable]
  public class CloudObEncLong : CloudObservableValue<Int64, ObvaTro.EncryptType.EncLong, ObservableType.ObEncLong>
  {
    public CloudObEncLong(string key, PersistenceType type, Int64 value, Int64 defaultValue = default) : base(key, type, value, defaultValue, EncryptPrefs.SetLong, EncryptPrefs.GetLong)
    {
    }
  }

  [Serializable]
  public class CloudObEncDouble : CloudObservableValue<double, ObvaTro.EncryptType.EncDouble, ObservableType.ObEncDouble>
  {
    public CloudObEncDouble(string key, PersistenceType type, double value, double defaultValue = default) : base(key, type, value, defaultValue, EncryptPrefs.SetDouble, EncryptPrefs.GetDouble) { }
  }
  #endregion
  
  #region 일일
  [Serializable]
  public abstract class CloudDailyObservableValue<TValue, TEncrypt, TObserverable> : CloudObservableValue<TValue, TEncrypt, TObserverable>
    where TValue : struct, IComparable, IComparable<TValue>, IEquatable<TValue>
    where TEncrypt : ObvaTro.EncryptType.IEncryptor<TValue>
    where TObserverable : ObservableType.ObservableType<TValue, TEncrypt, TObserverable>, new() {

    /// <summary>
    /// The suffix names the companion timestamp key; for example "GEM" stores its write time under
    /// "GEM_DATE".
    /// </summary>
    const string POSTFIX_DATE_KEY = "_DATE";
    
    /// <summary>
    /// Holds the last write time. It is created in Initialize, not in the constructor, and the
    /// value setter and both update steps dereference it, so Initialize must run first.
    /// </summary>
    CloudValueDateTime m_localDateTime;
    
    /// <summary>
    /// These hold whole-second copies of the float remainders below, for observers.
    /// </summary>
    ObservableType.ObEncInt m_iRemainInitSec = new ObservableType.ObEncInt();
    ObservableType.ObEncInt m_iRemainCoolSec = new ObservableType.ObEncInt();

    float m_fCooltime;

    float m_fRemainInitSec;
    float m_fRemainCoolSec;
    
    EventEx.TypeCheck<DateTime> m_timer;
    EventEx.Type m_updater;
    
    #region 값
    public override TValue value {
      get => base.value;
      // Each assignment also stamps the write time from the injected timer, so the daily reset is
      // measured from the latest write.
      set {
        base.value = value;
        m_localDateTime.value = now;
      }
    }
    #endregion
    
#region 시간값
    public float remainInitSec => m_fRemainInitSec;
    public float remainCoolSec => m_fRemainCoolSec;
    #endregion
    
    #region Observer 데이터
    public ObservableType.ObEncInt observerRemainInit => m_iRemainInitSec;
    public ObservableType.ObEncInt observerRemainCool => m_iRemainCoolSec;
    #endregion

    /// <summary>
    /// Calls the injected timer on every read, so each use may see a different instant.
    /// </summary>
    DateTime now => m_timer.Call();
    
    /// <summary>
    /// UpdateDailyInit is always registered. UpdateCooltime is added only when cooltime &gt; 0, so
    /// with cooltime 0 each Update runs only the daily check.
    /// </summary>
    public CloudDailyObservableValue(string key, PersistenceType type, TValue value, TValue defaultValue, EventEx.On<string, TValue> localPusher, EventEx.Check<TValue, string, TValue> localPuller, EventEx.Check<DateTime> timer, float cooltime = 0f) : base(key, type, value, defaultValue, localPusher, localPuller) {
      m_timer.Set(timer);
      m_updater.Set(UpdateDailyInit);
      m_fCooltime = cooltime;
      if(cooltime > 0f) {
        m_updater.Add(UpdateCooltime);
      }
    }
    
    public override void Initialize(string key, PersistenceType type, TValue value, TValue defaultValue) {
      // Forces Highest persistence and a MinValue default for the timestamp, whatever persistence
      // type the value itself uses.
      m_localDateTime = new CloudValueDateTime(key + POSTFIX_DATE_KEY, PersistenceType.Highest, DateTime.MinValue, DateTime.MinValue);
    }

    public void Update() {
      // Runs the registered steps in the order they were added: first the daily check, then the
      // cooldown if it is enabled.
      m_updater.Call();
    }

    void UpdateDailyInit() 
    {
      // The time left until tomorrow is refreshed on every call, whether or not a reset happens.
      m_fRemainInitSec = now.RemainSecondsUntilTomorrow();
      m_iRemainInitSec.Value = m_fRemainInitSec.RemainSecondsToInt();

      // Resets to the default once the stored write time falls on an earlier day than now.
      if (m_localDateTime.value.HasDayPassed(now)) {
        SetValue(defaultValue);
      }
    }

    void UpdateCooltime()
    {
      // The cooldown is tracked only while the value is below its default. For example, with a
      // default of 5 and a value of 4, the remaining time runs to the last write time plus
      // m_fCooltime. At or above the default, the last remainders are kept.
      if (this.value.CompareTo(defaultValue) < 0) {
          m_fRemainCoolSec = DateTimeExtensions.RemainSeconds(now, m_localDateTime.value.AddSeconds(m_fCooltime));
        m_iRemainCoolSec.Value = m_fRemainCoolSec.RemainSecondsToInt();
      }
    }

    protected override void CommitCloud() {
      base.CommitCloud();

      m_localDateTime.SaveCloud();
    }

    protected override void PullCloud() {
      // Goes through the observer directly rather than the value setter, so no new timestamp is
      // taken; the date is then loaded from the cloud.
      observer.Value = value;

      m_localDateTime.LoadCloud();
    }

    protected override void PushLocal() {
      base.PushLocal();

      m_localDateTime.SaveLocal();
    }

    protected override void PullLocal() {
      // Unlike the base, this falls back to defaultValue rather than the current value. It writes
      // through the observer so that reading does not restamp the write time.
      observer.Value = m_localPuller.Call(key, defaultValue);

      m_localDateTime.LoadLocal();
    }
  }

  [Serializable]
  public class CloudDailyObEncInt : CloudDailyObservableValue<int, ObvaTro.EncryptType.EncInt, ObservableType.ObEncInt>
  {
    public CloudDailyObEncInt(string key, PersistenceType type, int value, int defaultValue, EventEx.Check<DateTime> timer, float cooltime) : base(key, type, value, defaultValue, EncryptPrefs.SetInt, EncryptPrefs.GetInt, timer, cooltime)
    {
    }
  }
  #endregion
  
  #region 포인트 생성기
  [Serializable]
  public class CloudGenPoint {
    const string POSTFIX_DATE_KEY = "_DATE";

    /// <summary>
    /// Holds the current point count, starting at 0 with Latest persistence.
    /// </summary>
    CloudObEncInt m_iPoint;
    /// <summary>
    /// Marks the start of the current generation cycle; it is stored under the key plus "_DATE"
    /// with Highest persistence.
    /// </summary>
    CloudValueDateTime m_datePointGenStart;

    int m_iMaxPoint;
    float m_fCooltime;

    bool m_bValidateTime;

    /// <summary>
    /// Stays at float.MaxValue until the first Update computes a real remainder.
    /// </summary>
    float m_fPointGenRemainTime = float.MaxValue;
    ObservableType.ObInt m_iPointGenRemainTime = new ObservableType.ObInt(0);
    #region 포인트 값
    public int point => m_iPoint.value;
    public ObservableType.ObEncInt pointObserver => m_iPoint.observer;
    #endregion

    #region 시간 정보
    public float remainTime => m_fPointGenRemainTime;
    public ObservableType.ObInt remainSeconds => m_iPointGenRemainTime;
    #endregion
    public CloudGenPoint(string argKey, int argMaxValue, float argCoolTime, bool argValidateTime = false) {
      m_iPoint = new CloudObEncInt(argKey, PersistenceType.Latest, 0, 0);
      m_datePointGenStart = new CloudValueDateTime(argKey + POSTFIX_DATE_KEY, PersistenceType.Highest, DateTime.MinValue, DateTime.MinValue);
      m_iMaxPoint = argMaxValue;
      m_fCooltime = argCoolTime;
      m_bValidateTime = argValidateTime;
    }
    
    
    /// <summary>
    /// Rejects zero or negative amounts and any amount larger than the current points. The cycle
    /// clock restarts only when points drop from at or above the cap to below it. For example, with
    /// a cap of 5, using 2 from 5 leaves 3 and starts the clock now. Using 1 more leaves 2 and
    /// keeps the running cycle.
    /// </summary>
    public bool UsePoint(int argPoint) {
      if(argPoint <= 0) {
        return false;
      }

      int usedPoint = point;
      if(usedPoint >= argPoint) {
        int newPoint = usedPoint - argPoint;
        m_iPoint.SetValue(newPoint);

        if(usedPoint >= m_iMaxPoint && newPoint < m_iMaxPoint) {
          m_datePointGenStart.SetValue(TimeManager.Now);
        }
      } 
      else {
        return false;
      }

      return true;
    }

    /// <summary>
    /// The total is not clamped to m_iMaxPoint, so it can exceed the cap; Update then generates
    /// nothing until points fall below it again.
    /// </summary>
    public bool AddPoint(int argPoint) {
      if(argPoint <= 0) {
        return false;
      }

      m_iPoint.SetValue(m_iPoint.value + argPoint);

      return true;
    }

    /// <summary>
    /// Example with cooltime 60, cap 5, 2 points and a gap of 150 s: addPoint is 2 and 30 s remain.
    /// The points become min(4, 5) = 4, the start moves to now minus 30 s so the partial progress
    /// carries over, and the remaining time is 60 - 30 = 30.
    /// </summary>
    public void Update() {
      int usedPoint = point;
      
      if(usedPoint < m_iMaxPoint) {
        DateTime tmpNow = TimeManager.Now;
        TimeSpan gap = tmpNow - m_datePointGenStart.value;

        float remainSecond = (float) gap.TotalSeconds;

        // With validation on and server time expired, no points are granted. The remainder is
        // still computed from the full gap, so it clamps to 0 once the gap reaches the cooltime.
        if(m_bValidateTime == false || TimeManager.isExpiredServerTime == false) {
          int addPoint = Mathf.FloorToInt(remainSecond / m_fCooltime);

          if(addPoint > 0) {
            remainSecond -= addPoint * m_fCooltime;

            m_iPoint.SetValue(Mathf.Min(usedPoint + addPoint, m_iMaxPoint));
            m_datePointGenStart.SetValue(tmpNow.AddSeconds(-remainSecond));
          }
        }

        m_fPointGenRemainTime = Mathf.Clamp(m_fCooltime - remainSecond, 0f, m_fCooltime);
        m_iPointGenRemainTime.Value = Mathf.CeilToInt(m_fPointGenRemainTime);
      } else {
        m_fPointGenRemainTime = 0f;
        m_iPointGenRemainTime.Value = 0;
      }
      
    }
  }
  #endregion
}
