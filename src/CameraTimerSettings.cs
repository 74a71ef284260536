/*
 * Holds one camera timer's name, trigger activation, trigger source, delay and duration, with
 * getters, setters and a copy method.
 */
namespace IXVAVIO
{
   public class CameraTimerSettings
   {
      private double _timerDelay;
      private double _timerDuration;
      private string _timerName;
      private string _timerTriggerActivation;
      private string _timerTriggerSource;

      public CameraTimerSettings()
      {
         // Strings start empty rather than null. createClone needs all three to be non-null, since
         // string.Copy throws ArgumentNullException on null.
         _timerName = string.Empty;
         _timerTriggerActivation = string.Empty;
         _timerTriggerSource = string.Empty;
         _timerDelay = 0.0;
         _timerDuration = 0.0;
      }

      public bool isUndefined()
      {
         // Undefined unless all three strings have non-whitespace content. For example, a name and
         // a source with an empty activation still count as undefined. Delay and duration are not
         // checked.
         return !(!string.IsNullOrWhiteSpace(this._timerName)
                && !string.IsNullOrWhiteSpace(this._timerTriggerActivation)
                && !string.IsNullOrWhiteSpace(this._timerTriggerSource));
      }

      public string getTimerName()
      {
         return this._timerName;
      }

      public void setTimerName(string name)
      {
         this._timerName = name;
      }

      public string getTimerTriggerActivation()
      {
         return this._timerTriggerActivation;
      }

      public void setTimerTriggerActivation(string name)
      {
         this._timerTriggerActivation = name;
      }

      public string getTimerTriggerSource()
      {
         return this._timerTriggerSource;
      }

      public void setTimerTriggerSource(string name)
      {
         this._timerTriggerSource = name;
      }

      public double getTimerDelay()
      {
         return this._timerDelay;
      }

      /// <summary>
      /// Stored as given with no range check, so negative values pass through.
      /// </summary>
      public void setTimerDelay(double delayUs)
      {
         this._timerDelay = delayUs;
      }

      public double getTimerDuration()
      {
         return this._timerDuration;
      }

      public void setTimerDuration(double durationUs)
      {
         this._timerDuration = durationUs;
      }

      public CameraTimerSettings createClone()
      {
         // The clone gets its own strings and the same numbers, so later setter calls on either
         // object don't touch the other.
         CameraTimerSettings clone = new CameraTimerSettings();
         clone._timerName = string.Copy(this._timerName);
         clone._timerTriggerActivation = string.Copy(this._timerTriggerActivation);
         clone._timerTriggerSource = string.Copy(this._timerTriggerSource);
         clone._timerDelay = this._timerDelay;
         clone._timerDuration = this._timerDuration;

         return clone;
      }
   }
}
