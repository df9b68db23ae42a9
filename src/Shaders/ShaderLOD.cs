/*
 * Shader LOD levels, descending in steps of 100 from ULTRA at 900 to LOW at 600.
 */
namespace Brarorix.Shaders
{
    public enum ShaderLOD
    {
        ULTRA = 900,
        HIGH = 800,
        MID = 700,
        LOW = 600,
    }
}
