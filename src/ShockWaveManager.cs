/*
 * Pressing E animates two float properties on this object's sprite material outward and then back,
 * then leaves them at rest values. Update sends the key press through a short delay coroutine into
 * CallShockWave, and the isShockWaveActive flag set by ShockWaveAction keeps more than one wave
 * from running at a time.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class ShockWaveManager : MonoBehaviour
{

   [SerializeField] private float _shockWaveTime = 0.75f;
   private Coroutine _shockWaveCoroutine;

   private Material _material;

   private bool isShockWaveActive = false;

   /// <summary>
   /// Property IDs are looked up once and shared by every instance, so each SetFloat call skips a
   /// string lookup.
   /// </summary>
   private static int _waveDistanceFromCenter = Shader.PropertyToID("_WaveDistanceFromCenter");
   private static int _radiusHigher = Shader.PropertyToID("_RadiusHigher");

   private void Awake()
   {
      _material = GetComponent<SpriteRenderer>().material; 
   }

   private void Update()
   {
      if (Keyboard.current.eKey.wasPressedThisFrame && !isShockWaveActive)
      {
         StartCoroutine(DelayedCallShockWave(.01f)); // Adjust delay time as needed
      }
   }
   
   private System.Collections.IEnumerator DelayedCallShockWave(float delay)
   {
      yield return new WaitForSeconds(delay);
      CallShockWave();
   }

   public void CallShockWave()
   {
      if (isShockWaveActive)
      {
         return;
      }
      _shockWaveCoroutine = StartCoroutine(ShockWaveAction(.3f, 1f, .4f, 2f));
   }

   private System.Collections.IEnumerator ShockWaveAction(float startWave, float endWave, float startRadius, float maxRadius)
   {
      isShockWaveActive = true;
      _material.SetFloat(_waveDistanceFromCenter, startWave);
      _material.SetFloat(_radiusHigher, startRadius);
      float elapsedTime = 0f;
      // Each half lasts _shockWaveTime seconds with SmoothStep easing; at 0.375 of 0.75 seconds
      // the eased fraction is 0.5, giving wave 0.65 and radius 1.2.
      while (elapsedTime < _shockWaveTime)
      {
         elapsedTime += Time.deltaTime;


         float _lerpedWave = Mathf.Lerp(startWave, endWave, Mathf.SmoothStep(0f, 1f, elapsedTime / _shockWaveTime));
         float _lerpedRadius = Mathf.Lerp(startRadius, maxRadius, Mathf.SmoothStep(0f, 1f, elapsedTime / _shockWaveTime));
         _material.SetFloat(_waveDistanceFromCenter, _lerpedWave);
         _material.SetFloat(_radiusHigher, _lerpedRadius);
         yield return null;
      }

      _material.SetFloat(_waveDistanceFromCenter, endWave);
      _material.SetFloat(_radiusHigher, maxRadius);

      // Second pass runs the same easing from the end values back to the start values.
      elapsedTime = 0f;
      while (elapsedTime < _shockWaveTime)
      {
         elapsedTime += Time.deltaTime;
         
         float _lerpedWave = Mathf.Lerp(endWave, startWave, Mathf.SmoothStep(0f, 1f, elapsedTime / _shockWaveTime));
         float _lerpedRadius = Mathf.Lerp(maxRadius, startRadius, Mathf.SmoothStep(0f, 1f, elapsedTime / _shockWaveTime));
         _material.SetFloat(_waveDistanceFromCenter, _lerpedWave);
         _material.SetFloat(_radiusHigher, _lerpedRadius);
         yield return null;
      }

      _material.SetFloat(_waveDistanceFromCenter, -.1f);
      _material.SetFloat(_radiusHigher, startRadius);
      // Cleared only after both passes, so a key press or CallShockWave during the wave is
      // ignored.
      isShockWaveActive = false;
   }



}
