/*
 * Sweeps a glow material across a row of obstacle tiles, mirrored from both ends toward the
 * centre. BeginAnimation starts an endless yoyo tween of AnimationFactor. Each Update then swaps
 * tiles between the animation and standard materials according to that factor. After
 * BeginAnimationConclusion the glow continues until the factor falls below 1; End then restores
 * the standard materials and kills the tween.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ObstacleGlowAnimation
{
    private enum STATE
    {
        ANIMATING = 0,
        ENDING,
        NUM_STATES,
        INACTIVE = NUM_STATES
    }

    /// <summary>
    /// NUM_STATES has the same value as INACTIVE and means no animation is running.
    /// </summary>
    private STATE m_state = STATE.NUM_STATES;
    private List<Tile> m_tiles = null;
    private Material m_standardMaterial = null;
    private Material m_animationMaterial = null;
    private float m_animationFactor = 0;

    private Tweener m_tweener = null;
    private int m_updateSteps = 0;
    
    public ObstacleGlowAnimation(List<Tile> tiles, Material standardMaterial, Material animationMaterial)
    {
        m_tiles = tiles;
        m_standardMaterial = standardMaterial;
        m_animationMaterial = animationMaterial;
    }

    // This is what is tweened.
    public float AnimationFactor
    {
        get
        {
            return m_animationFactor;
        }
        set
        {
            m_animationFactor = value;
        }
    }

    public void BeginAnimation(float cycleTime)
    {
        // With centre replication, we need half the size + 1.
        float endValue = Mathf.Ceil(m_tiles.Count / 2.0f) + 1;

        m_animationFactor = 0;
        m_updateSteps = (int)endValue - 1;
        m_tweener = DOTween.To(() => AnimationFactor, x => AnimationFactor = x, endValue, cycleTime).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
        m_state = STATE.ANIMATING;
    }

    public void BeginAnimationConclusion()
    {
        m_state = STATE.ENDING;
    }

    public void End()
    {
        if(m_state != STATE.NUM_STATES)
        {
            m_animationFactor = 0;
            ApplyAnimationProportion();
            m_tweener.Kill();

            m_state = STATE.NUM_STATES;
        }
    }

    public void Update()
    {
        if(m_state != STATE.NUM_STATES)
        {
            ApplyAnimationProportion();

            if(m_state == STATE.ENDING && m_animationFactor < 1.0f)
                End();
        }
    }

    private void ApplyAnimationProportion()
    {
        // We have to do a centre replication...
        for(int i = 0; i < m_updateSteps; ++i)
        {
            // Pair i glows once the factor reaches i + 1, so the glow spreads inward as the factor
            // rises and recedes as the yoyo brings it back.
            Material material = m_animationFactor >= i + 1 ? m_animationMaterial : m_standardMaterial;
            m_tiles[i].GetComponent<Renderer>().sharedMaterial = material;
            m_tiles[m_tiles.Count - 1 - i].GetComponent<Renderer>().sharedMaterial = material;
        }
    }
}
