/*
 * Makes an AI character shoot by faking a player's drag on it. A body part of the opposing player
 * plus a random aim offset chosen by shot type gives the target point. FindTime then picks a
 * flight time whose launch speed stays under the weapon's maximum force. The pointer is lerped
 * from this object's position to a pulled-back point over aimTime and then released, and the shot
 * may also schedule the weapon skill at a fraction of the flight time. The character is cast to
 * both IControllable and Character, and _currentControllable keeps the last one driven so
 * OnDestroy can call Unbineded on it.
 */
using System.Collections;

using Assets.Scripts.WeaponModule;

using CharacterModule.Enums;

using Scripts.UI;

using UnityEngine;

using Static = Assets.Scripts.Utils.Constants.Character;

namespace CharacterModule
{
    public class AIManager : MonoBehaviour
    {
        private InputModule.Interfaces.IControllable _currentControllable;

        private float _startTime = 1.2f;
        private float _timeStep = 0.1f;

        /// <summary>
        /// Shoots with no skill use: the -1 values fail the greater-than-zero checks before skill
        /// activation.
        /// </summary>
        public IEnumerator StartShooting(Interfaces.ICharacter character, AIShootType shootType, float aimTime,
            float delayBeforeShoot, float timeOffset)
        {
            yield return StartShooting(character, shootType, aimTime, delayBeforeShoot, timeOffset, -1, -1);
        }

        public IEnumerator StartShooting(Interfaces.ICharacter character, AIShootType shootType, float aimTime,
            float delayBeforeShoot, float timeOffset, float activateSkillPercent, float activateSkillTime01)
        {
            // Checked first because every later step reads the weapon's mover, projectile and
            // force.
            if (character.GetWeapon() == null)
            {
                Debug.LogError("No weapon! Cant AI shoot.");
                yield break;
            }
            // A random part is drawn for every shot type, and HEADSHOT then replaces it with the
            // head.
            string bodyPartName = RandomBodyParnName();
            Vector2 offset = GetOffset(shootType);

            if (shootType == AIShootType.HEADSHOT)
            {
                bodyPartName = Assets.Scripts.Utils.Constants.Character.HeadTransformName;
            }

            yield return Shoot(character, bodyPartName, aimTime, delayBeforeShoot, offset, timeOffset, activateSkillPercent, activateSkillTime01);
        }

        private void OnDestroy()
        {
            // False while no shot has run, since the field is still null, or when the controllable
            // is not a UnityEngine.Object.
            if (this._currentControllable is Object)
            {
                this._currentControllable.Unbineded(null);
            }
        }

        private string RandomBodyParnName()
        {
            // Range with int arguments excludes the upper bound, giving 0 to 5, so there is one
            // case per body part and each is equally likely.
            switch (UnityEngine.Random.Range(0, 6))
            {
                case 0: return Static.HeadTransformName;
                case 1: return Static.BodyTransformName;
                case 2: return Static.LeftArmTransformName;
                case 3: return Static.RightArmTransformName;
                case 4: return Static.LeftLegTransformName;
                case 5: return Static.RightLegTransformName;
            }
            return Static.BodyTransformName;
        }

        private IEnumerator Shoot(Interfaces.ICharacter character, string bodyPartName, float aimTime,
            float delayBeforeShoot, Vector2 offsetToTargetPos, float timeOffset, float activateSkillPercent, float activateSkillTime01)
        {
            // Both pointer positions start at this object's position, so the drag is expressed
            // relative to it rather than to the character.
            Vector3 startPointerPos = this.transform.position;
            Vector2 targetPointerPos = this.transform.position;
            // Stored for OnDestroy, which unbinds the last driven controllable.
            this._currentControllable = (InputModule.Interfaces.IControllable)character;
            this._currentControllable.BeginDrag(startPointerPos);

            WeaponModule.Interfaces.IMover mover = character.GetWeapon().GetProjectileMover();

            Vector2 currentPos = GetCurrentPosition(character);
            Vector2 targetPos = GetTargetPosition(character, bodyPartName) + offsetToTargetPos;

            // Starting bound for FindTime's rising-speed test: the first tried speed fails that
            // test only if it exceeds this value.
            float maxSpeed = 32767;
            // Search starts at 1.2 s and grows by 0.1 s until the speed is under the weapon
            // maximum; a failed search returns the time of the slowest shot, plus the offset.
            float time = FindTime(character, (BaseMover)mover, currentPos, targetPos, _startTime, maxSpeed, _timeStep) + timeOffset;

            Vector2 vel = mover.CalculateTrajectoryVelocity(currentPos, targetPos, time);
            // The start is offset along the weapon's last aim, which a weapon's first aim lacks: aim, then solve again.
            character.GetWeapon().UpdateParameters(0f, vel.normalized);
            currentPos = GetCurrentPosition(character);
            vel = mover.CalculateTrajectoryVelocity(currentPos, targetPos, time);

            Vector2 dir = vel.normalized;
            float maxForce = character.GetWeapon().MaxShootingForce;
            float minShootingForceRatio = ((Character)character).MinShootingForceRatio;
            // The pull length is the launch speed as a share of the maximum force, floored at
            // MinShootingForceRatio, times MaxForceRadius. With maxForce 20, ratio 0.25 and speed
            // 3, Max gives 5 and 5/20 = 0.25, so the pull is a quarter of MaxForceRadius along
            // dir.
            Vector2 velocityOffset = dir * (Mathf.Max(vel.magnitude, minShootingForceRatio * maxForce) / maxForce) * character.MaxForceRadius;

            // The pointer ends up on the side opposite the launch direction.
            targetPointerPos = targetPointerPos - velocityOffset;

            float normalizedTime = 0;
            float baseAimTime = aimTime;

            // If aimTime starts at zero or below, the loop is skipped, so no division by
            // baseAimTime happens and the drag goes straight to release.
            while (aimTime > 0)
            {
                aimTime -= Time.deltaTime;

                // Clamp01 caps the last frame, where aimTime has gone negative, at exactly the
                // target point. Example: baseAimTime 1 with 0.25 s left gives 0.75 of the way.
                normalizedTime = Mathf.Clamp01(1 - aimTime / baseAimTime);
                this._currentControllable.UpdatePointerPosition(Vector2.Lerp(startPointerPos, targetPointerPos, normalizedTime));

                yield return null;
            }
            // The pointer holds at the target for delayBeforeShoot before EndDrag releases the
            // shot.
            yield return new WaitForSeconds(delayBeforeShoot);
            this._currentControllable.EndDrag(targetPointerPos);

            // Range(0, 100) yields integers 0 to 99, so a percent of 30 passes on 30 of 100
            // values, and 100 or more always passes.
            if (character.WeaponHasUsableSkill && activateSkillPercent > 0 && activateSkillTime01 > 0 && UnityEngine.Random.Range(0, 100) < activateSkillPercent)
            {
                // The delay scales the solved flight time, timeOffset included: 0.5 with a 1.4 s
                // flight fires the skill 0.7 s after release. It runs as its own coroutine, so it
                // continues after Shoot ends.
                this.StartCoroutine(this.ActivateSkillWithDelay(character, activateSkillTime01 * time));
            }
        }

        System.Collections.IEnumerator ActivateSkillWithDelay(Interfaces.ICharacter character, float delay)
        {
            yield return new WaitForSeconds(delay);
            character.GetWeapon().ActivateSkill();
        }

        private Vector2 GetOffset(AIShootType shootType)
        {
            // BAD spreads within radius 12, AVERAGE and any unlisted type within 8, and GOOD
            // within 6. HEADSHOT stays within radius 1 of a point one unit above the head.
            // ALWAYSMISS keeps x within 1 but pushes y 9 to 15 units above or below the target.
            switch (shootType)
            {
                case AIShootType.BAD: return UnityEngine.Random.insideUnitCircle * 12;
                case AIShootType.AVERAGE: return UnityEngine.Random.insideUnitCircle * 8;
                case AIShootType.GOOD: return UnityEngine.Random.insideUnitCircle * 6;
                case AIShootType.HEADSHOT: return (UnityEngine.Random.insideUnitCircle * 1) + Vector2.up;
                case AIShootType.ALWAYSMISS: return new Vector2(UnityEngine.Random.Range(-1f, 1f), (UnityEngine.Random.value > 0.5f ? 1 : -1) * UnityEngine.Random.Range(9f, 15f));
            }
            return UnityEngine.Random.insideUnitCircle * 8;
        }

        /// <summary>
        /// Recursive: longer flight times need less speed, and a speed that rises again means no
        /// time gets under the maximum, so the time before it, the slowest shot found, is returned.
        /// </summary>
        public static float FindTime(Interfaces.ICharacter character, BaseMover mover, Vector2 currentPos, Vector2 targetPos, float baseTime, float previousVel, float timeStep)
        {
            float time = baseTime;
            Vector2 vel = mover.CalculateTrajectoryVelocity(currentPos, targetPos, time);

            if (vel.magnitude > previousVel)
            {
                Debug.Log("Fail to find time!");
                return time - timeStep;
            }
            // The comparison is strict, so a speed exactly equal to MaxShootingForce keeps the
            // search going.
            if (vel.magnitude < character.GetWeapon().MaxShootingForce)
            {
                return time;
            }

            // Example with the defaults: if 1.2 s needs more than the maximum and 1.3 s needs
            // less, 1.3 is returned.
            return FindTime(character, mover, currentPos, targetPos, time + timeStep, vel.magnitude, timeStep);
        }

        public static Vector2 GetCurrentPosition(Interfaces.ICharacter character)
        {
            // The launch point is the loaded projectile's position shifted by the weapon's
            // CalculateOffset.
            return (Vector2)character.GetWeapon().CurrentProjectile.transform.position + character.GetWeapon().CalculateOffset();
        }

        public static Vector2 GetTargetPosition(Interfaces.ICharacter character, string bodyPartName)
        {
            // Uses the first object carrying the opposing player's tag, and one must exist because
            // its children are read next.
            GameObject target = GameObject.FindGameObjectWithTag(character.GetOppositePlayerTag());
            // GetComponentsInChildren includes the root itself and, by default, only active
            // objects, so an inactive body part is not found.
            Transform[] allChildren = target.GetComponentsInChildren<Transform>();

            foreach (Transform child in allChildren)
            {
                // The first Transform in hierarchy order with the exact name wins.
                if (child.name == bodyPartName)
                {
                    return child.position;
                }
            }

            Debug.LogError("Fail to find bodyPart Transform!");
            // On a miss the shot still proceeds, aimed at this fixed point.
            return new Vector2(-999, 999);
        }
    }
}
