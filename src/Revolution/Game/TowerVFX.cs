/*
 * Tower version of UnityVFX component loading. It caches shader property IDs and gives each child
 * SpriteRenderer's material the pattern texture and the pattern and flash colors.
 */
using UnityEngine;
using TMPro;

namespace Revolution.Game
{
	public class TowerVFX : UnitVFX
	{

		protected override void LoadComponents()
		{

			// animator
			animator = GetComponent<Animator>();

			// properties
			patternPosId = Shader.PropertyToID(m_PatternPositionProp);
			patternOpacityId = Shader.PropertyToID(m_PatternOpacityProp);
			flashOpacityId = Shader.PropertyToID(m_FlashOpacityProp);
			renderers = GetComponentsInChildren<SpriteRenderer>();

			// set pattern and colors
			for(int i = 0; i < renderers.Length; ++i)
			{
				if(m_PatternTexture != null)
				{
					// Reading .material gives each renderer its own material instance, so the
					// shared asset is left unchanged. The texture is only set when one is
					// assigned.
					renderers[i].material.SetTexture(m_PatternTextureProp, m_PatternTexture);
				}
				renderers[i].material.SetColor(m_PatternColorProp, m_PatternColor);
				renderers[i].material.SetColor(m_FlashColorProp, m_FlashColor);
			}
		}
	}

} // namespace Revolution.Game
