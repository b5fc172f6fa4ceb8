/*
 * Describes a projectile type and keeps every constructed config in a static registry keyed by id,
 * read back through GetProjectileConfig. Both constructors register the new instance, so a later
 * config with the same id replaces the earlier one. Looking up an unknown id throws.
 */
using FullSerializer;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	[Serializable]
	public class ProjectileConfig
	{
		public readonly string id;
		public readonly string assetId;
		public readonly MemFloat velocity;
		public readonly bool createdBySuperPower;
		public readonly string soundEvent;
		public readonly string soundEventOnHit;
		public readonly string soundEventOnDestroy;
		public readonly string soundBankName;
		public readonly MemInt throwingAngleDeg;

		static Dictionary<string, ProjectileConfig> projectiles = new Dictionary<string, ProjectileConfig>();
		/// <summary>
		/// Shared by both constructors to make ids for configs that have none.
		/// </summary>
		static int idCounter = 0;

		public static ProjectileConfig GetProjectileConfig(string configId)
		{
			return projectiles[configId];
		}

		public ProjectileConfig(fsData json)
		{
			var dict = json.AsDictionary;
			// The counter default is evaluated on every call, so idCounter advances even when the
			// JSON has an Id.
			id = JSONUtils.ParseString("Id", dict, (idCounter++).ToString());
			// The defaults here are the fields' own still-unset values, so a missing AssetId gives
			// null.
			assetId = JSONUtils.ParseString("AssetId", dict, assetId);
			velocity = JSONUtils.ParseFloat("Velocity", dict, velocity);
			
			soundEvent = JSONUtils.ParseString("SoundEvent", dict);
			soundEventOnHit = JSONUtils.ParseString("SoundEventOnHit", dict);
			soundEventOnDestroy = JSONUtils.ParseString("SoundEventOnDestroy", dict);
			soundBankName = JSONUtils.ParseString("SoundBankName", dict);
			// A missing ThrowingAngleDeg falls back to 45.
			throwingAngleDeg = JSONUtils.ParseInt("ThrowingAngleDeg", dict, 45);
			projectiles[id] = this;
		}

		public ProjectileConfig(string id, string assetId, float velocity, Dictionary<string, fsData> dict, bool createdBySuperPower = false)
		{
			// The ?? operator only advances idCounter when id is null.
			this.id = id ?? (idCounter++).ToString();
			this.assetId = assetId;
			this.velocity = velocity;
			this.createdBySuperPower = createdBySuperPower;
			projectiles[this.id] = this;
			soundEvent = JSONUtils.ParseString("SoundEvent", dict);
			soundEventOnHit = JSONUtils.ParseString("SoundEventOnHit", dict);
			soundEventOnDestroy = JSONUtils.ParseString("SoundEventOnDestroy", dict);
			soundBankName = JSONUtils.ParseString("SoundBankName", dict);
			throwingAngleDeg = JSONUtils.ParseInt("ThrowingAngleDeg", dict, 45);
		}
	}
}
