/*
 * Builds building entities in two static passes keyed by a metadata uid. SetupNewEntity adds
 * health, view and building components, an optional resource component, and barracks or turret
 * parts chosen by the row's sub type, then attaches a behaviour tree and script.
 * ConfigureBuildingEntity reads the same row again and fills those components with stats. It reads
 * BuildingComponent, ViewComponent and HealthComponent without checking, so setup must run first.
 */
using System;
using UnityEngine;
using DordeVo;

public class EntityBuildingFactory : EntityFactory
{
    public EntityBuildingFactory() : base() { }

	public static void SetupNewEntity(Entity entity, string uid, TeamID teamId)
	{
		EntityVO vo = BaseVO.GetVO<EntityVO>(uid);

		entity.Add<HealthComponent>();
		entity.Add<ViewComponent>();
		entity.Add<BuildingComponent>();

		entity.Get<BuildingComponent>().DataVO = vo;
		entity.Get<BuildingComponent>().IsTargetable = vo.IsTargetable;

		// Enum.Parse ignores case here and throws when SubType names no BuildingType value.
		BuildingType buildingType = (BuildingType)Enum.Parse(typeof(BuildingType), vo.SubType, true);
		BuildingResourceComponent resourceComp = null;
		if(!string.IsNullOrEmpty(vo.ResourceType))
		{
			ResourceType resType = (ResourceType)Enum.Parse(typeof(ResourceType), vo.ResourceType, true);
			// A row whose resource type parses to Nothing gets no resource component at all.
			if (resType != ResourceType.Nothing)
			{
				resourceComp = entity.Add<BuildingResourceComponent>();
				resourceComp.SetResourceType(resType, vo.IsResourceStorage);

				// Storage buildings get no amount set here, while producing buildings start at
				// their full capacity.
				if(!vo.IsResourceStorage)
				{
					resourceComp.SetResourceAmount(vo.ResourceCapacity);
				}
			}
		}

		switch (buildingType)
		{
			case BuildingType.Barracks:
				entity.Add<BuildingBarracksComponent>();
				break;
			case BuildingType.BaseTurret:
				entity.Add<TargetComponent>();
				entity.Add<WeaponComponent>();
                entity.Add<TurretComponent>();
                entity.Add<TurretArcherComponent>();

				WeaponType weaponType = (WeaponType)Enum.Parse(typeof(WeaponType), vo.WeaponType, true);
				entity.Get<WeaponComponent>().WeaponType = weaponType;
				break;
		}

		SetupBehaviourTreeAndScript(entity, vo);
	}

	public static void ConfigureBuildingEntity(Entity entity, string uid,  TeamID teamId)
	{
		EntityVO vo = BaseVO.GetVO<EntityVO>(uid);
		BuildingType buildingType = (BuildingType)Enum.Parse(typeof(BuildingType), vo.SubType, true);

		if(entity.Has<WeaponComponent>())
		{
			WeaponComponent weaponComponent = entity.Get<WeaponComponent>();
			weaponComponent.AttackPower = vo.Attack;
			weaponComponent.WeaponRange = vo.WeaponRange;
            // Range is kept both plain and squared, so a range of 5 also stores 25.
            weaponComponent.WeaponRangeSquared = vo.WeaponRange * vo.WeaponRange;
			weaponComponent.CooldownTime = vo.WeaponCooldown;
		}

		if(entity.Has<TargetComponent>())
		{
			entity.Get<TargetComponent>().VisionRange = vo.TargetVisionRange;
		}

		entity.Get<BuildingComponent>().SetBuildingType(buildingType);
		entity.Get<ViewComponent>().SetView(vo);
		entity.Get<HealthComponent>().SetAllHealth(vo.Health);

        // The spawn sound goes out through the event manager on the entity's own AudioSource.
        Context.Me.EventManager.SendEvent(EventId.PlaySFX, entity.AudioSource, vo.SpawnSound);
    }
}
