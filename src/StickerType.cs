/*
 * Counts sticker ratings from zero to three stars. Count equals 4, the number of real ratings
 * before it.
 */
using DG.Tweening;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public enum StickerType
	{
		ZeroStars,
		OneStar,
		TwoStars,
		ThreeStars,
		Count
	}
}
