/*
 * Builds character entities in two passes keyed by a metadata uid. SetupNewEntity adds a
 * NavMeshAgent, the character components and the weapon type from the row. It also gives villagers
 * their resource and profession state, attaches a behaviour tree and script, and adds a disabled
 * CharacterController. ConfigureCharacterEntity then fills health, movement, weapon and targeting
 * values from the row. Attack and health pass through DebugEngine values first. A positive debug
 * value replaces the row value; otherwise the row value is written back into DebugEngine, so later
 * spawns of that type reuse it. Enemy values are also capped by a difficulty-dependent maximum
 * when that maximum is positive.
 */
using System;
using UnityEngine;
using UnityEngine.AI;
using DordeVo;

public class EntityCharacterFactory : EntityFactory
{
    public EntityCharacterFactory() : base() { }

    public static void SetupNewEntity(Entity entity, string uid, TeamID teamId)
    {
        entity.GO.AddComponent<NavMeshAgent>();
        entity.Add<AIBrainComponent>();
		entity.Add<AnimationComponent>();
        entity.Add<CharacterComponent>();
		entity.Add<MoveComponent>();
        entity.Add<HealthComponent>();
		entity.Add<ViewComponent>();
		entity.Add<TargetComponent>();
		entity.Add<WeaponComponent>();
		entity.Add<CapturableComponent>();
		entity.Add<TeamComponent>();
		entity.Add<StanceComponent>();

		EntityVO vo = BaseVO.GetVO<EntityVO>(uid);
		// Parsing ignores case and throws when the name matches no WeaponType, so every character
		// row needs a valid weapon type.
		WeaponType weapType = (WeaponType)Enum.Parse(typeof(WeaponType), vo.WeaponType, true);
		entity.Get<WeaponComponent>().WeaponType = weapType;

		CharacterType charType = (CharacterType)Enum.Parse(typeof(CharacterType), vo.SubType, true);
        switch (charType)
        {
            // Villagers start carrying no resource and with no profession; enemies, and any type
            // without a case here, get nothing extra.
            case CharacterType.Villager:
                CharacterResourceComponent charResource = entity.Add<CharacterResourceComponent>();
                charResource.SetResourceType(ResourceType.Nothing);
                entity.Get<CharacterComponent>().SetProfessionType(ProfessionType.Nothing);
                break;
            case CharacterType.Enemy:
                break;
        }

        SetupBehaviourTreeAndScript(entity, vo);

        // charactercontroller
        CharacterController charControl = entity.GO.AddComponent<CharacterController>();
		// The controller is added disabled. Its capsule is centred 1 unit up and is 2 units tall,
		// so it spans from y 0 to y 2 in local space, and a step offset of 0 means it steps up
		// nothing on its own.
		charControl.enabled = false;
        charControl.center = new Vector3(0.0f, 1.0f, 0.0f);
		charControl.height = 2.0f;
		charControl.stepOffset = 0.0f;
    }

    public static void ConfigureCharacterEntity(Entity entity, string uid, TeamID teamId)
    {
        EntityVO vo = BaseVO.GetVO<EntityVO>(uid);

        CharacterType charType = (CharacterType)Enum.Parse(typeof(CharacterType), vo.SubType, true);

        // for debug, replace values
        entity.Get<ViewComponent>().SetView(vo);

        // Row values are only defaults here; the switch below may replace them with DebugEngine
        // values before they reach the components.
        float health = vo.Health;
        float attack = vo.Attack;
        switch (charType)
        {
            case CharacterType.Enemy:
                // Example: debug enemyAttack is 0 and the row gives 12, so 12 is stored in
                // DebugEngine. A later enemy then reads that stored 12, even if its own row says
                // something else.
                if(DebugEngine.Instance.enemyAttack > 0)
                {
                    attack = DebugEngine.Instance.enemyAttack;
                }
                else
                {
                    DebugEngine.Instance.enemyAttack = attack;
                }

                // The cap is chosen by difficulty, and a cap of 0 or less means no cap. Example:
                // enemyAttack 30 with a cap of 20 gives attack 20.
                float enemyMaxAttack = !Context.Me.GameplayManager.IsDifficultyHard() ? DebugEngine.Instance.enemyMaxAttack : DebugEngine.Instance.enemyMaxAttackHard;
                if (enemyMaxAttack > 0)
                {
                    attack = Mathf.Min(DebugEngine.Instance.enemyAttack, enemyMaxAttack);
                }

                if(DebugEngine.Instance.enemyHealth > 0)
                {
                    health = DebugEngine.Instance.enemyHealth;
                }
                else
                {
                    DebugEngine.Instance.enemyHealth = health;
                }

                // Health is capped the same way, for example debug health 500 with a cap of 300
                // gives 300.
                float enemyMaxHealth = !Context.Me.GameplayManager.IsDifficultyHard() ? DebugEngine.Instance.enemyMaxHealth : DebugEngine.Instance.enemyMaxHealthHard;
                if(enemyMaxHealth > 0)
                {
                    health = Mathf.Min(DebugEngine.Instance.enemyHealth, enemyMaxHealth);
                }

                break;
            // Warriors follow the same override-or-store rule for attack and health, but have no
            // cap.
            case CharacterType.Warrior:
                if (DebugEngine.Instance.warriorAttack > 0)
                {
                    attack = DebugEngine.Instance.warriorAttack;
                }
                else
                {
                    DebugEngine.Instance.warriorAttack = attack;
                }

                if (DebugEngine.Instance.warriorHealth > 0)
                {
                    health = DebugEngine.Instance.warriorHealth;
                }
                else
                {
                    DebugEngine.Instance.warriorHealth = health;
                }
                break;
            // Villagers only go through the override for health; their attack stays the row value.
            case CharacterType.Villager:
                if (DebugEngine.Instance.villagerHealth > 0)
                {
                    health = DebugEngine.Instance.villagerHealth;
                }
                else
                {
                    DebugEngine.Instance.villagerHealth = health;
                }
                break;
        }

        // Health here is the value after overrides and caps, not necessarily the row's health.
        entity.Get<HealthComponent>().SetAllHealth(health);

        CharacterComponent charComp = entity.Get<CharacterComponent>();
        // The uid and the parsed row itself are kept on the character component.
        charComp.CharacterUid = uid;
        charComp.CharacterRow = vo;
        charComp.SetCharacterType(charType);

        MoveComponent moveComp = entity.Get<MoveComponent>();
        moveComp.Speed = vo.Speed;
        moveComp.TurnSpeed = vo.TurnSpeed;

        WeaponComponent weaponComp = entity.Get<WeaponComponent>();
        weaponComp.WeaponRange = vo.WeaponRange;
        // Example: a weapon range of 3 also stores 9 as the squared range.
        weaponComp.WeaponRangeSquared = vo.WeaponRange * vo.WeaponRange;
        // Attack power is the value after overrides and caps, not the row's raw attack.
        weaponComp.AttackPower = attack;
        weaponComp.CooldownTime = vo.WeaponCooldown;

        entity.Get<TargetComponent>().VisionRange = vo.TargetVisionRange;

		// The spawn sound is sent last, after every component has its values.
		Context.Me.EventManager.SendEvent(EventId.PlaySFX, entity.AudioSource, vo.SpawnSound);
    }
}
