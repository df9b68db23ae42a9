/*
 * Holds visual effect identifiers as const strings of slash-separated paths, some of them
 * containing spaces, such as Muzzle fire and Shot tracer. Being const, their values are compiled
 * into calling code.
 */
namespace Brarorix.Top.Global.VFX
{
    public static class VisualEffectType
    {
        /// <summary>
        /// None is the text None, not null or empty.
        /// </summary>
        public const string None = "None"; 
        
        public const string LightBulletTracer = "Shot tracer/Bullet/Light";
        
        public const string DirectedSparks = "Hit/DirectedSparks";
        
        public const string ElectricSparks = "Environment/ElectricSparks";
        /// <summary>
        /// Same text as SoundType.WaterStream; the spark effect above is plural, unlike
        /// SoundType.ElectricSpark.
        /// </summary>
        public const string WaterStream = "Environment/WaterStream";
        public const string Garbage = "Environment/Garbage";
        public const string Papers = "Environment/Papers";
        
        public const string MuzzleFireBulletMedium = "Muzzle fire/Bullet/Medium";
        public const string MuzzleFireBulletHeavy = "Muzzle fire/Bullet/Heavy";
        /// <summary>
        /// The bullet shell sits under Muzzle fire/Bullet instead of having its own category.
        /// </summary>
        public const string BulletShell = "Muzzle fire/Bullet/BulletShell";
        
        public const string BuffPlayerQuad = "Buff/Player/QuadDamage";
        public const string BuffPlayerAdrenaline = "Buff/Player/Adrenaline";
        
        public const string LevelUpPlayer = "LevelUp/Player";
        
        /// <summary>
        /// Additional Hit paths alongside DirectedSparks, which is declared further up.
        /// </summary>
        public const string HitSparks = "Hit/Sparks";
        public const string HitDust = "Hit/Dust";
        public const string HitBlood = "Hit/Blood";
        
        public const string ExplosionImpulse = "Explosion/Impulse";
        public const string ExplosionDust = "Explosion/Dust";
        public const string ExplosionFire = "Explosion/Fire";
        public const string AerostatProjectileExplosion = "Explosion/AerostatProjectileExplosion";
        
        /// <summary>
        /// Robot death paths; the last segment of the head one contains a space.
        /// </summary>
        public const string DeathRobotExplosion = "Death/Robot/Explosion";
        public const string DeathRobotHeadExplosion = "Death/Robot/Head explosion";
        
        public const string DamagedRobotSparks = "Damaged/Robot/Sparks";
        
        public const string SwimWaterEffect = "Other/Swim";
        public const string RopeBreakEffect = "Other/RopeBreak";

        /// <summary>
        /// Three vehicle damage stages: light smoke, medium smoke, and fire with smoke.
        /// </summary>
        public const string VehicleLightSmoke = "Damaged/Vehicle/LightSmoke";
        public const string VehicleMediumSmoke = "Damaged/Vehicle/MediumSmoke";
        public const string VehicleFireAndSmoke = "Damaged/Vehicle/FireAndSmoke";
    }
}
