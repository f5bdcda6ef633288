/*
 * Wraps one Unity Light for the engine-neutral API: it forwards color and intensity and converts
 * Unity light types to and from the engine enum. Colors pass through Color32, so values read back
 * are rounded to 8 bits per channel.
 */
using zenvanor.ARC.Core;
using System;

using Debug = UnityEngine.Debug;
using UnityEngine;

namespace zenvanor.ARC.Impl {
  public class UnityLightSource : ALightSource {

    private Light _light;

    public UnityLightSource(Light arg) {
      _light = arg;
    }

    public override bool isAlive() {
      // Unity's null check, so a destroyed Light reports not alive.
      return _light != null;
    }

    public override void setColor(Color32 arg) {
      _light.color = arg;
    }

    public override void setIntensity(float arg) {
      _light.intensity = arg;
    }

    public override Color32 getColor() {
      return _light.color;
    }

    public override float getIntensity() {
      return _light.intensity;
    }

    /// <summary>
    /// Any Unity light type other than the four listed maps to Unknown.
    /// </summary>
    private LightSourceType ltFromNative(LightType arg) {
      if (arg == LightType.Area)
        return LightSourceType.Area;
      else if (arg == LightType.Directional)
        return LightSourceType.Directional;
      else if (arg == LightType.Point)
        return LightSourceType.Point;
      else if (arg == LightType.Spot)
        return LightSourceType.Spot;
      else
        return LightSourceType.Unknown;
    }

    /// <summary>
    /// The reverse mapping has no native type for Unknown, so it throws for that value.
    /// </summary>
    private LightType ltToNative(LightSourceType arg) {
      if (arg == LightSourceType.Area)
        return LightType.Area;
      else if (arg == LightSourceType.Directional)
        return LightType.Directional;
      else if (arg == LightSourceType.Point)
        return LightType.Point;
      else if (arg == LightSourceType.Spot)
        return LightType.Spot;
      else
        throw new Exception("ARC: UnityLightSOurce: Unknown ligth type!");
    }

    public override LightSourceType getLightType() {
      return ltFromNative(_light.type);
    }

    public Light getNativeLight() {
      return _light;
    }
  }
}
