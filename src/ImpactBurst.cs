/*
 * Spawns a one-shot particle explosion at a world position, reading every tuning value from
 * GunAim.Instance on each call. Spawn checks and range-clamps those settings and calls
 * EnsureAssets to build the cached shared material. It then creates a fresh GameObject whose
 * ParticleSystem emits one burst and destroys that object when it finishes.
 */
using UnityEngine;

/// <summary>
/// 子弹命中场景 / 死亡时在世界坐标 (z=0) 生成爆炸型粒子（类似手机端烟花像素爆炸）。
/// 参数全部从 GunAim.Instance 读取，便于在 Inspector 中一处调节。
/// </summary>
public static class ImpactBurst
{
    static Sprite debrisSprite;
    static Material particleMat;

    public static void Spawn(Vector3 worldPos, Vector2 dir = default)
    {
        GunAim g = GunAim.Instance;
        // Nothing spawns when there is no GunAim instance or when hit effects are switched off.
        if (g == null || !g.hitFxEnabled) return;

        // Each max is raised to at least its min so the MinMaxCurve ranges below never invert, and
        // count is at least 1 so the burst always emits.
        int count = Mathf.Max(1, g.hitFxCount);
        float speedMin = g.hitFxSpeedMin;
        float speedMax = Mathf.Max(speedMin, g.hitFxSpeedMax);
        float sizeMin = g.hitFxSizeMin;
        float sizeMax = Mathf.Max(sizeMin, g.hitFxSizeMax);
        float lifeMin = g.hitFxLifeMin;
        float lifeMax = Mathf.Max(lifeMin, g.hitFxLifeMax);
        Color color = g.hitFxColor;

        // 「范围」= 粒子飞行距离（速度×寿命）。寿命不变，
        // 把速度 clamp 到 maxRange / maxLife，下界不超过上界。
        float maxRange = g.hitFxMaxRange;
        if (maxRange > 0.0001f)
        {
            // For example, maxRange 2 and lifeMax 0.5 give a cap of 4, so speeds of 5 to 6 become
            // 4 to 4; the 0.01 floor avoids dividing by a zero lifetime.
            float speedCap = maxRange / Mathf.Max(0.01f, lifeMax);
            speedMax = Mathf.Min(speedMax, speedCap);
            speedMin = Mathf.Min(speedMin, speedMax);
        }

        EnsureAssets();

        GameObject burstObj = new GameObject("impact_burst");
        burstObj.transform.position = worldPos;

        ParticleSystem ps = burstObj.AddComponent<ParticleSystem>();
        // A newly added ParticleSystem may already be playing, and Unity does not support setting
        // duration while it plays, so it is stopped and cleared before the main settings change.
        ps.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

        var main = ps.main;
        main.loop = false;
        main.playOnAwake = false;
        main.duration = 0.5f;
        main.startLifetime = new ParticleSystem.MinMaxCurve(lifeMin, lifeMax);
        main.startSpeed = new ParticleSystem.MinMaxCurve(speedMin, speedMax);
        main.startSize = new ParticleSystem.MinMaxCurve(sizeMin, sizeMax);
        main.startColor = new ParticleSystem.MinMaxGradient(color);
        // Because looping is off, Destroy removes burstObj once all its particles have died, so
        // each call cleans up its own object.
        main.stopAction = ParticleSystemStopAction.Destroy;

        var emission = ps.emission;
        emission.enabled = true;
        emission.SetBursts(new[] { new ParticleSystem.Burst(0f, (short)count) });

        var shape = ps.shape;
        shape.enabled = true;
        // The small sphere sends particles outward in all directions at startSpeed, which gives
        // the radial explosion.
        shape.shapeType = ParticleSystemShapeType.Sphere;
        shape.radius = 0.05f;

        if (dir.sqrMagnitude > 0.001f)
        {
            var vel = ps.velocityOverLifetime;
            vel.enabled = true;
            Vector2 nd = dir.normalized;
            // The drift along dir is the midpoint of the speed range and is added on top of the
            // radial motion for the whole lifetime; for example, speeds of 2 to 4 add 3 units per
            // second along dir. A zero or near-zero dir, which is the default, skips this.
            float baseSpeed = (speedMin + speedMax) * 0.5f;
            vel.x = new ParticleSystem.MinMaxCurve(nd.x * baseSpeed);
            vel.y = new ParticleSystem.MinMaxCurve(nd.y * baseSpeed);
        }

        // 颜色变化 = 子弹颜色 → 白 → 颜色(透明)，近似"变色"
        var col = ps.colorOverLifetime;
        col.enabled = true;
        Gradient grad = new Gradient();
        grad.SetKeys(
            new[]
            {
                new GradientColorKey(color, 0f),
                new GradientColorKey(Color.white, 0.5f),
                new GradientColorKey(new Color(color.r, color.g, color.b, 0f), 1f)
            },
            new[]
            {
                new GradientAlphaKey(1f, 0f),
                new GradientAlphaKey(1f, 0.6f),
                new GradientAlphaKey(0f, 1f)
            }
        );
        col.color = new ParticleSystem.MinMaxGradient(grad);

        var sol = ps.sizeOverLifetime;
        sol.enabled = true;
        // Particles shrink linearly from their full start size to 15% by the end of their
        // lifetime.
        sol.size = new ParticleSystem.MinMaxCurve(1f,
            new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0.15f)));

        var renderer = burstObj.GetComponent<ParticleSystemRenderer>();
        renderer.renderMode = ParticleSystemRenderMode.Billboard;
        renderer.material = particleMat;

        ps.Play();
    }

    static void EnsureAssets()
    {
        // 碎屑 Sprite：8×8 纯白纹理
        if (debrisSprite == null)
        {
            int size = 8;
            Texture2D tex = new Texture2D(size, size, TextureFormat.RGBA32, false);
            tex.filterMode = FilterMode.Bilinear;
            Color[] px = new Color[size * size];
            for (int i = 0; i < px.Length; i++) px[i] = Color.white;
            tex.SetPixels(px);
            tex.Apply();
            debrisSprite = Sprite.Create(tex, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f), size);
        }

        // 粒子材质：必须用 Unlit / Particle Unlit 一类，严禁 Standard（会吃场景光照渲染成黑方/三角）
        if (particleMat == null)
        {
            // The shaders are tried in order, and the first one found is used for the shared
            // material.
            string[] shaderNames = new[]
            {
                "Universal Render Pipeline/Particles/Unlit",
                "Particles/Standard Unlit",
                "Sprites/Default"
            };
            foreach (string sn in shaderNames)
            {
                Shader sh = Shader.Find(sn);
                if (sh != null) { particleMat = new Material(sh); break; }
            }
            if (particleMat == null)
            {
                // 最后回退：用 Sprites/Default，而不是 Standard
                particleMat = new Material(Shader.Find("Sprites/Default"));
            }
        }
    }
}
