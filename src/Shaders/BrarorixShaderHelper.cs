using UnityEngine;

namespace Brarorix.Shaders
{
    /// <summary>
    /// Ids of the vehicle shader's colour properties: the mask's red and green channels are
    /// tinted with the two colours of a VehiclePalette.
    /// </summary>
    public static class BrarorixShaderHelper
    {
        private const string RedChannelColorProperty = "_ColorRedChannel";
        private const string GreenChannelColorProperty = "_ColorGreenChannel";

        public static int GetRedPropertyID()
        {
            return Shader.PropertyToID(RedChannelColorProperty);
        }

        public static int GetGreenPropertyID()
        {
            return Shader.PropertyToID(GreenChannelColorProperty);
        }
    }
}
