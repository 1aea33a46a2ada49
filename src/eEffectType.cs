// Types d'effets que EffectsPro sait jouer
public enum eEffectType
{
    JustProcess,
    JustCount,
    FadeIn,
    FadeOut,
    CrossFadeAB,
    CrossFadeBA
}
