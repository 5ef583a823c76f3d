using UnityEngine; 

public class HUDFPS : MonoBehaviour
{
   public float updateInterval = 0.5F;

   private float accum = 0; // FPS accumulated over the interval
   private int frames = 0; // Frames drawn over the interval
   private float timeleft; // Left time for current interval
   private string format; // Text shown on screen

   void Start()
   {
      timeleft = updateInterval;
   }

   void Update()
   {
      // A paused frame (timeScale 0) has no frame time to measure.
      if( Time.deltaTime == 0 ) return;
      timeleft -= Time.deltaTime;
      // Sums instantaneous frame rates scaled by timeScale; the displayed value is their mean over
      // the interval, e.g. 30 frames summing 1800 gives 60.
      accum += Time.timeScale/Time.deltaTime;
      ++frames;

      // Interval ended - update text and start new interval
      if( timeleft <= 0.0 )
      {
         // display two fractional digits (f2 format)
         float fps = accum/frames;
         format = System.String.Format("{0:F2} FPS",fps);

         // Resets to the full interval, dropping any overshoot past zero.
         timeleft = updateInterval;
         accum = 0.0F;
         frames = 0;
      }
   }

   void OnGUI ()
   {
      GUI.skin.label.fontSize = 10;
      GUI.Label(new Rect(5, Screen.height - 20, 100, 20), format);
   }
}
