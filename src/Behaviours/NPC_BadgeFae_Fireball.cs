/*
 * A companion that follows one player's entity, drifts around it, and casts a fireball in that
 * player's facing direction on a fixed cooldown while enemies are active. OnUpdate runs every
 * frame on the server and, through OnClientUpdate, on clients, so movement and cooldowns are
 * simulated on each machine instead of being synced. The server watches the active-enemy count and
 * sends instruction 1 to turn client firing on or off. A client that fires sends request 0, which
 * RequestFromClient checks before calling ShootFireball on the server. Handlers subscribed in the
 * constructor are removed in OnLevelUnload, which also unregisters both chat bubbles.
 */
using System.Collections.Generic;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SoG;
using Watchers;

namespace Behaviours
{
    public class NPC_BadgeFae_Fireball: EnemyBehaviour
    {
        /// <summary>
        /// iExistTimer advances only on frames where the current animation is move-cancellable, and
        /// OnUpdate picks a new wander direction when it reaches 1, 121, 241 and so on; iCounter
        /// advances every update.
        /// </summary>
        public int iExistTimer, iCounter;
        public Vector2 v2Direction=Vector2.Zero;
        private float fMaximumAllowedLocalDistance=10; public float fVelocity=3f;
        public float fHeightPendulum=0;
        public StaticRenderComponent xShadowComponent;
        /// <summary>
        /// A unit vector re-rolled every 120 counted frames, mixing a random direction with half
        /// the direction toward the followed entity.
        /// </summary>
        public Vector2 v2AmbientWantDirection=Vector2.Zero;
        /// <summary>
        /// Eases 3% per frame toward v2AmbientWantDirection, and moves the owner by 0.2 of itself
        /// each frame.
        /// </summary>
        public Vector2 v2AmbientTravelDirection=Vector2.Zero;
        public PlayerView xFollowView;
        /// <summary>
        /// Follow speed rises linearly from 0 at fDistanceAtMove to 2 at fMaxVelocityAtDistance and
        /// is capped at 2.5, which is reached at about 146 units.
        /// </summary>
        public float fMaxVelocityAtDistance=120, fDistanceAtMove=15;
        public int iHeightPendulumDirection=1;
        /// <summary>
        /// Server-side edge detector for the active-enemy count; it starts true, so the first frame
        /// with no enemies sends the disable instruction to clients.
        /// </summary>
        private bool bServer_EnemiesActiveLastFrame=true;
        /// <summary>
        /// iBanterCooldown is decremented every update with no floor, while iCombatBanterCooldown
        /// stops at 0.
        /// </summary>
        private int iBanterCooldown, iCombatBanterCooldown;
        /// <summary>
        /// A cooldown of -1 means reset: OnUpdate reloads it to the full 180, counts it down, and
        /// fires at 0; it is set to 90 when enemies appear, so the first shot comes sooner.
        /// </summary>
        public int iSpellFireCooldownToSet=180, iSpellFireCooldownLeft=-1;
        /// <summary>
        /// Set only by server instruction 1, and checked only when running as a client.
        /// </summary>
        public bool bEnabledForClient=true;
        private ChatbubbleRendercomponent xChatBubble;
        private ChatbubbleRendercomponent xCombatBubble;

        private string sForceNextBanter="";
        private int iPreviousBanter=-1;
        List<string> lsRandomBanterIDs=new List<string>(){"NanivaBubbleRandomBanter01",
        "NanivaBubbleRandomBanter02",
        "NanivaBubbleRandomBanter03",
        "NanivaBubbleRandomBanter04",
        "NanivaBubbleRandomBanter05",
        "NanivaBubbleRandomBanter06",
        "NanivaBubbleRandomBanter07",
        "NanivaBubbleRandomBanter08",
        "NanivaBubbleRandomBanter09",
        "NanivaBubbleRandomBanter10",
        "NanivaBubbleRandomBanter11"};


        /// <summary>
        /// Animation, position and network instantiation syncing are all switched off, so each
        /// machine moves this companion itself. The fireball spell's assets are loaded so
        /// ShootFireball can spawn it. Two chat bubbles are registered with display timers of 0,
        /// popup timers of 180 and 60, and the combat bubble is drawn at 70% alpha.
        /// </summary>
        public NPC_BadgeFae_Fireball(Enemy xEnemy)
        {
            xOwner=xEnemy;
            xOwner.bSyncAnimationWithServer=false;
            xOwner.bSyncNetworkPosition=false;
            xOwner.bInstantiateInNetwork=false;

            // Each subscription here has a matching removal in OnLevelUnload; keep the two lists
            // paired.
            Program.game.OnEnemyKilledEvent+=OnEnemyDestroyed;
            Program.game.OnLevelUnloadEvent+=OnLevelUnload;
            Program.game.OnEnemyDamagedEvent+=OnEnemyHurt;
            Program.game.lxCallOnPlayerDamage.Add(OnPlayerHurt);

            SpellAssets.SpellAssetLibrary.henOverrideLoading.Add(SpellCodex.SpellTypes._Magic_Fire_Fireball);
            Program.game.xSpellAssetLibrary.LoadAssets(SpellCodex.SpellTypes._Magic_Fire_Fireball);

            xChatBubble=new ChatbubbleRendercomponent(ChatbubbleRendercomponent.ChatTileSet.Regular, xOwner.xTransform, "Let's go!");
            Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent(xChatBubble, true);
            xChatBubble.xBubble.iPopupTimer=180;
            xChatBubble.xBubble.iDisplayTimer=0;

            xCombatBubble=new ChatbubbleRendercomponent(ChatbubbleRendercomponent.ChatTileSet.Regular, xOwner.xTransform, "Let's go!");
            Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent(xCombatBubble, true);
            xCombatBubble.xBubble.iPopupTimer=60;
            xCombatBubble.xBubble.iDisplayTimer=0;
            xCombatBubble.fAlpha=0.7f;
        }

        /// <summary>
        /// Snaps onto the followed entity's position and virtual height, then adds a 30-tick
        /// fade-in watcher on the owner's render component to hide the jump.
        /// </summary>
        public void TeleportToOwner()
        {
            xOwner.xTransform.SetBoth(xFollowView.xEntity.xTransform.v2Pos);
            xOwner.xRenderComponent.fVirtualHeight=xFollowView.xEntity.xRenderComponent.fVirtualHeight;
            Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(
                xOwner.xRenderComponent, 30, 1f, 0f), true);
        }

        /// <summary>
        /// Clients run the same per-frame logic as the server.
        /// </summary>
        public override void OnClientUpdate () {
            OnUpdate();
        }

        public override void OnAdvancedNetworkMessage (InMessage msg) {
        }

        /// <summary>
        /// Accepts a position only if it is at least 300 units left of the level's right bound, not
        /// to the right of the owner, and within 140 units. Example: with the bound at 1000 and the
        /// owner at (500,200), (480,250) passes at about 54 units, and (510,200) fails.
        /// </summary>
        public bool AcceptedOverridePosition (Vector2 v2Pos) {
            int iRight=Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds.Right;
            if (v2Pos.X > iRight-300) {
                return false;
            }
            if (v2Pos.X > xOwner.xTransform.v2Pos.X) {
                return false;
            }
            if (Vector2.Distance(xOwner.xTransform.v2Pos, v2Pos) > 140) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// When set, the next OnUpdate places the owner on the followed entity and clears the flag.
        /// </summary>
        public bool bClientConnect=false;

        public void OnEnemyDestroyed(Enemy x)
        {
        }

        /// <summary>
        /// Undoes every constructor subscription, including this handler itself, then unregisters
        /// both bubbles.
        /// </summary>
        public void OnLevelUnload()
        {
            Program.game.OnEnemyKilledEvent-=OnEnemyDestroyed;
            Program.game.OnLevelUnloadEvent-=OnLevelUnload;
            Program.game.OnEnemyDamagedEvent-=OnEnemyHurt;
            Program.game.lxCallOnPlayerDamage.Remove(OnPlayerHurt);

            UnregisterBubbles();
        }

        public void OnPlayerHurt(PlayerView xView, int iInDamage, byte byType)
        {

        }

        /// <summary>
        /// Ignores hits while the banter cooldown is positive or when the damaged enemy is more
        /// than 200 units from the owner; otherwise it draws a value from 0 to 14.
        /// </summary>
        public void OnEnemyHurt(Enemy xView, int iInDamage, byte byType)
        {
            if (iBanterCooldown>0) {
                return;
            }
            if (Vector2.Distance(xView.xTransform.v2Pos, xOwner.xTransform.v2Pos)>200) {
                return;
            }
            int iRan=CAS.RandomInVisual.Next(15);
        }

        public void UnregisterBubbles()
        {
            xCombatBubble.Unregister();
            xChatBubble.Unregister();
        }

        /// <summary>
        /// The message is assigned first and RefreshBubble is called afterward, so the new text is
        /// applied.
        /// </summary>
        public void SetBubble(string sWhat)
        {
            xChatBubble.xBubble.sMessage=sWhat;
            xChatBubble.RefreshBubble();
        }

        public void SetCombatBubble(string sWhat)
        {
            xCombatBubble.xBubble.sMessage=sWhat;
            xCombatBubble.RefreshBubble();
        }

        /// <summary>
        /// True when any enemy shares at least one collider layer bit with the followed entity and
        /// is within 300 units of it. Example: layers 0b0010 and 0b0110 overlap. False when there
        /// is no followed view or when no enemy matches.
        /// </summary>
        public bool EnemiesNearby()
        {
            if (xFollowView==null) {
                return false;
            }
            foreach (Enemy xEnemy in Program.game.dixEnemyList.Values)
            {
                if ((xEnemy.xCollisionComponent.ibitCurrentColliderLayer&
                xFollowView.xEntity.xCollisionComponent.ibitCurrentColliderLayer) !=0
                && Vector2.Distance(xEnemy.xTransform.v2Pos, xFollowView.xEntity.xTransform.v2Pos)<300)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Damage is the followed entity's iHybridATK50 times 4, truncated; for example, 12 gives
        /// 48. Directions 1, 2 and 3 rotate the cast effect by 0, π/2 and π and offset the spawn by
        /// (6,3), (0,4) and (-6,3). Any other value rotates it by -π/2, offsets the spawn by (0,-8)
        /// and drops the effect 2 units.
        /// </summary>
        public void ShootFireball(Vector2 v2Pos, byte byDir, byte byClientID=255)
        {
            float fFireSpeed=4;
            int iFireDamage=(int)(xFollowView.xEntity.xBaseStats.iHybridATK50*4f);

            Vector2 v2MoveOffset=new Vector2(0,-8);
            if (byDir==1)
            {
                v2MoveOffset=new Vector2(6,3);
                // Each branch spawns the cast effect and a launch effect that is switched to
                // animation 1. Both are offset the same way and raised by the owner's virtual
                // height.
                SortedAnimated xAnim=Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(v2Pos, 
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_FireballCastRight, SoG.RenderMaster.SubRenderLayer.Unregistered));
                xAnim.xRenderComponent.v2OffsetRenderPos=new Vector2(14,-7);
                xAnim.xRenderComponent.fVirtualHeight+=xOwner.xRenderComponent.fVirtualHeight;
                xAnim=Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(v2Pos, 
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_FireballCastLaunch, SoG.RenderMaster.SubRenderLayer.Unregistered));
                xAnim.xRenderComponent.v2OffsetRenderPos=new Vector2(14,-7);
                xAnim.xRenderComponent.fVirtualHeight+=xOwner.xRenderComponent.fVirtualHeight;
                xAnim.xRenderComponent.AsAnimated().SwitchAnimation(1);
            } else if (byDir==2) {
                v2MoveOffset=new Vector2(0,4);
                SortedAnimated xAnim=Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(v2Pos, 
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_FireballCastRight, SoG.RenderMaster.SubRenderLayer.Unregistered));
                xAnim.xRenderComponent.v2OffsetRenderPos=new Vector2(-3,2);
                xAnim.xRenderComponent.fVirtualHeight+=xOwner.xRenderComponent.fVirtualHeight;
                xAnim.xRenderComponent.fRotation+=MathHelper.PiOver2;
                xAnim=Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(v2Pos, 
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_FireballCastLaunch, SoG.RenderMaster.SubRenderLayer.Unregistered));
                xAnim.xRenderComponent.v2OffsetRenderPos=new Vector2(-3,2);
                xAnim.xRenderComponent.fVirtualHeight+=xOwner.xRenderComponent.fVirtualHeight;
                xAnim.xRenderComponent.AsAnimated().SwitchAnimation(1);
            } else if (byDir==3) {
                v2MoveOffset=new Vector2(-6,3);
                SortedAnimated xAnim=Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(v2Pos, 
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_FireballCastRight, SoG.RenderMaster.SubRenderLayer.Unregistered));
                xAnim.xRenderComponent.v2OffsetRenderPos=new Vector2(-15,-9);
                xAnim.xRenderComponent.fVirtualHeight+=xOwner.xRenderComponent.fVirtualHeight;
                xAnim.xRenderComponent.fRotation+=MathHelper.Pi;
                xAnim=Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(v2Pos, 
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_FireballCastLaunch, SoG.RenderMaster.SubRenderLayer.Unregistered));
                xAnim.xRenderComponent.v2OffsetRenderPos=new Vector2(-15,-9);
                xAnim.xRenderComponent.fVirtualHeight+=xOwner.xRenderComponent.fVirtualHeight;
                xAnim.xRenderComponent.AsAnimated().SwitchAnimation(1);
            } else {
                SortedAnimated xAnim=Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(v2Pos, 
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_FireballCastRight, SoG.RenderMaster.SubRenderLayer.Unregistered));
                xAnim.xRenderComponent.v2OffsetRenderPos=new Vector2(4,-13);
                xAnim.xRenderComponent.fVirtualHeight+=xOwner.xRenderComponent.fVirtualHeight;
                xAnim.xRenderComponent.fVirtualHeight-=2;
                xAnim.xRenderComponent.fRotation-=MathHelper.PiOver2;
                xAnim=Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(v2Pos, 
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_FireballCastLaunch, SoG.RenderMaster.SubRenderLayer.Unregistered));
                xAnim.xRenderComponent.v2OffsetRenderPos=new Vector2(4,-13);
                xAnim.xRenderComponent.fVirtualHeight+=xOwner.xRenderComponent.fVirtualHeight-2;
                xAnim.xRenderComponent.AsAnimated().SwitchAnimation(1);
            }
            // A client spawns only a temporary, client-owned instance, and only when it is
            // following its own local player. The server and non-client roles spawn the real
            // instance with speed, height, 1, the client spell ID and the player number as
            // parameters. A client following someone else returns without spawning or playing
            // sound.
            ISpellInstance xSI;
            if (CAS.NetworkRole==NetworkHelperInterface.NetworkRole.Client && xFollowView==CAS.LocalPlayer) {
                xSI=Program.GetTheGame()._EntityMaster_AddTemporarySpellInstance(
                    SpellCodex.SpellTypes._Magic_Fire_Fireball, xFollowView.xEntity, v2Pos+v2MoveOffset);
                ((_Spells_FireballInstance)xSI).bClientIsOwner=true;
            } else if (CAS.NetworkRole!=NetworkHelperInterface.NetworkRole.Client){
                xSI=Program.GetTheGame()._EntityMaster_AddSpellInstance(
                SpellCodex.SpellTypes._Magic_Fire_Fireball, xFollowView.xEntity, v2Pos+v2MoveOffset, true,
                new float[]{fFireSpeed, xOwner.xRenderComponent.fVirtualHeight, 1, byClientID, xFollowView.xEntity.byPlayerNumberOnServer});
            } else {
                return;
            }

            // The cue is attached to the spell instance, so it plays from the fireball.
            Program.GetTheGame().xSoundSystem.PlayCue("Fireball", xSI, false, false);

            xSI.iPowerLevel=1;

            // Assumes every instance created above is a fireball instance.
            _Spells_FireballInstance xFireball=xSI as _Spells_FireballInstance;
            xFireball.xSpellOwner=xOwner;
            xFireball.fVelocity=fFireSpeed;
            xFireball.v2Direction=SoG.Utility.AnimationDirectionToVector2(byDir);
            // Both attack phases' first colliders take the followed entity's movement-collider
            // layers.
            xFireball.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers=
            xFireball.xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers=
                xFollowView.xEntity.xCollisionComponent.xMovementCollider.ibitLayers;
            // Always hits enemies and dynamic environment, and hits players only when PvP is
            // enabled.
            xFireball.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xFireball.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            if (Program.GetTheGame().xGameSessionData.bPvPEnabled) {
                xFireball.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Players);
            }
            xFireball.xAttackPhaseEnemy.xStats.fKnockBack=12;
            xFireball.xAttackPhaseEnemy.xStats.iBaseDamage=iFireDamage;
            // Knockback and attack direction both follow the flight direction rather than the
            // contact angle.
            xFireball.xAttackPhaseEnemy.xStats.v2KnockbackDirectionOverride=xFireball.v2Direction;
            xFireball.xAttackPhaseEnemy.xStats.enAttackElement=AttackStats.Element.Fire;
            xFireball.xAttackPhaseEnemy.xStats.enAttackType=AttackStats.Type.Magical;
            xFireball.xAttackPhaseEnemy.xStats.enAttackCategory=AttackStats.Category.Uncategorized;
            xFireball.xAttackPhaseEnemy.xStats.v2AttackDirectionOverride=xFireball.v2Direction;
            xFireball.xAttackPhaseEnemy.xStats.bCantHurtChickens=true;

            xFireball.xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);
            xFireball.xRenderComponent.fVirtualHeight=xOwner.xRenderComponent.fVirtualHeight;
            xFireball.xRenderComponent.bReSortHeight=true;
            // The fireball's animation index is the direction byte itself.
            xFireball.xRenderComponent.SwitchAnimation(byDir,
                Animation.CancelOptions.IgnoreIfPlaying);
        }

        public override void OnUpdate()
        {
            bool bOverrideDirection=false;
            // Server only: when the active-enemy count crosses zero, it tells clients (instruction
            // 1, parameter 0 or 1) and resets the cooldown. Example: going from 3 enemies to 0
            // gives -1; going from 0 to 2 gives 90.
            if (CAS.NetworkRole!=NetworkHelperInterface.NetworkRole.Client) {
                if (bServer_EnemiesActiveLastFrame && Program.game.xEntityMaster.lxActiveEnemies.Count==0) {
                    bServer_EnemiesActiveLastFrame=false;
                    SendClientInstruction(1, 0);
                    iSpellFireCooldownLeft=-1;
                } else if (!bServer_EnemiesActiveLastFrame && Program.game.xEntityMaster.lxActiveEnemies.Count>0) {
                    bServer_EnemiesActiveLastFrame=true;
                    SendClientInstruction(1, 1);
                    iSpellFireCooldownLeft=iSpellFireCooldownToSet/2;
                }
            }
            // Firing and charge effects pause during cutscenes or while the followed player is
            // dead.
            if (!Program.game.xCutsceneMaster.bInCutscene && !xFollowView.xViewStats.bIsDead) {
                // Always true on the server, and true on a client only while bEnabledForClient is
                // set.
                if ( (CAS.NetworkRole==NetworkHelperInterface.NetworkRole.Client && bEnabledForClient) 
                || CAS.NetworkRole!=NetworkHelperInterface.NetworkRole.Client) {
                    // After a reload to 180, exactly 180 decrements reach 0, so shots are 180
                    // frames apart.
                    if (iSpellFireCooldownLeft<0) {
                        iSpellFireCooldownLeft=iSpellFireCooldownToSet;
                    } else if (iSpellFireCooldownLeft>0) {
                        iSpellFireCooldownLeft--;
                    }
                    // If there are no enemies or the followed player isn't local, the cooldown
                    // stays at 0 and fires on the first frame the condition holds.
                    if (iSpellFireCooldownLeft==0) {
                        //Shoot fireball
                        if (Program.game.xEntityMaster.lxActiveEnemies.Count>0 && xFollowView==CAS.LocalPlayer){
                            // 255 is the default client ID that ShootFireball receives when no
                            // client spell ID is reserved.
                            byte byClientID=Byte.MaxValue;
                            if (CAS.NetworkRole==NetworkHelperInterface.NetworkRole.Client) {
                                // The request's parameters are X, Y, direction and spell ID, which
                                // is the layout RequestFromClient reads from afParams[0..3].
                                byClientID=CAS.LocalPlayer.xEntity.GetNextClientSpellID();
                                SendServerRequest(0, 
                                    xOwner.xTransform.v2Pos.X,
                                    xOwner.xTransform.v2Pos.Y,
                                    xFollowView.xEntity.byAnimationDirection, byClientID);
                            } 
                            // On a client this spawns the temporary local instance, while the
                            // server spawns the real one from the request.
                            ShootFireball(
                                xOwner.xTransform.v2Pos, 
                                xFollowView.xEntity.byAnimationDirection,
                                byClientID);
                                
                            iSpellFireCooldownLeft=iSpellFireCooldownToSet;
                        }
                    } else if (iSpellFireCooldownLeft<50 && xFollowView==CAS.LocalPlayer
                    && iSpellFireCooldownLeft%3==0) {
                        Vector2 v2ParticleDir=Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                        _Effect_MovingAnimated xEffect=Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                            xOwner.xTransform.v2Pos, 
                            SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleSmall, 
                            -v2ParticleDir, 10, 2, 0.98f, SoG.RenderMaster.SubRenderLayer.Unregistered));
                        // The particle uses the owner's transform and moves its offset, so it
                        // travels with the companion.
                        xEffect.bMoveOffsetNotPosition=true;
                        xEffect.xRenderComponent.v2OffsetRenderPos=new Vector2(0,-14);
                        xEffect.xRenderComponent.fVirtualHeight=4f;
                        xEffect.xRenderComponent.xTransform=xOwner.xTransform;
                    }
                }
            }
            if (bClientConnect) {
                xOwner.xTransform.SetBoth(xFollowView.xEntity.xTransform.v2Pos);
                bClientConnect=false;
            }
            // Bubbles update every frame, even during cutscenes or while the player is dead.
            xChatBubble.Update();
            xCombatBubble.Update();
            IEntity xTarget=xFollowView.xEntity;
            iCounter++;
            iBanterCooldown--;
            if (iCombatBanterCooldown>0) {
                iCombatBanterCooldown--;
            }

            // Mirrors the followed entity's alpha and virtual height, so the companion fades and
            // layers with it.
            if (xTarget.GetRenderComponentIfAny()!=null) {
                xOwner.xRenderComponent.fAlpha=xTarget.GetRenderComponentIfAny().fAlpha;
                xOwner.xRenderComponent.fVirtualHeight=xTarget.GetRenderComponentIfAny().fVirtualHeight;
            }

            // Teleports when the followed entity is phasing at -1 or is more than 400 units away.
            if (xFollowView.xEntity.iPhasing==-1 || Vector2.Distance(xOwner.xTransform.v2Pos, xFollowView.xEntity.xTransform.v2Pos)>400) {
                TeleportToOwner();
            }
            Program.GetTheGame();
            float fDistance=Vector2.Distance(xOwner.xTransform.v2Pos,xTarget.xTransform.v2Pos);
            Vector2 v2Dir;
            // Normalizing a zero vector gives NaN, so overlapping positions fall back to (1,0).
            if (xOwner.xTransform.v2Pos!=xTarget.xTransform.v2Pos) {
                v2Dir=Vector2.Normalize(xTarget.xTransform.v2Pos-xOwner.xTransform.v2Pos);
            } else {
                v2Dir=new Vector2(1,0);
            }
            // Example: a random (0.2,-0.6) plus half of (1,0) gives (0.7,-0.6), which normalizes
            // to about (0.759,-0.651).
            if (iExistTimer%120==1) {
                Random randomInVisual=Program.GetTheGame().randomInVisual;
                v2AmbientWantDirection=new Vector2((float) randomInVisual.NextDouble()*2-1,
                (float) randomInVisual.NextDouble()*2-1)+v2Dir/2f;
                v2AmbientWantDirection.Normalize();
            }

            // The move uses last frame's travel vector before it is eased; a zero vector is first
            // seeded with half the want direction.
            xOwner.xTransform.v2Pos+=v2AmbientTravelDirection*0.2f;
            if (v2AmbientTravelDirection==Vector2.Zero) {
                v2AmbientTravelDirection=v2AmbientWantDirection/2;
            }
            v2AmbientTravelDirection=Vector2.Lerp(v2AmbientTravelDirection, v2AmbientWantDirection,0.03f);

            // Example: at 67.5 units, (67.5-15)/(120-15)*2 gives 1.0 per frame toward the target.
            if (fDistance>fDistanceAtMove) {
                float fOverallVel=(fDistance-fDistanceAtMove)/(fMaxVelocityAtDistance-fDistanceAtMove)*2f;
                if (fOverallVel>2.5f) {
                    fOverallVel=2.5f;
                }
                xOwner.xTransform.v2Pos+=v2Dir*fOverallVel;
            }
            // Facing copies the followed entity's direction only while the current animation
            // allows a move to cancel it.
            if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable) {
                iExistTimer++;
                if (!bOverrideDirection) {
                    xOwner.xRenderComponent.SwitchAnimation(xFollowView.xEntity.byAnimationDirection, Animation.CancelOptions.IgnoreIfPlaying);
                }
            }
            // Because network position sync is off, the server position is kept equal to the local
            // one.
            xOwner.xTransform.v2ServerPos=xOwner.xTransform.v2Pos;
        }

        /// <summary>
        /// Instruction 2 makes each client run Kill on its own copy.
        /// </summary>
        public void Kill()
        {
            xOwner.bToBeDestroyed=true;
            SendClientInstruction(2);
        }
        /// <summary>
        /// 0 widens the movement box to 40. 1 turns client firing on when afParams[0] is 1,
        /// starting at half cooldown, and turns it off otherwise. 2 destroys the companion.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams) {
            if (byInstructionID==0) {
                ((BoxCollider) xOwner.xCollisionComponent.xMovementCollider).iWidth=40;
            } else if (byInstructionID==1) {
                if (afParams[0]==1f) {
                    bEnabledForClient=true;
                    iSpellFireCooldownLeft=iSpellFireCooldownToSet/2;
                } else {
                    bEnabledForClient=false;
                    iSpellFireCooldownLeft=-1;
                }
            } else if (byInstructionID==2) {
                Kill();
            }
        }
        /// <summary>
        /// Request 0 needs at least 4 parameters. A position that is not within 400 units of the
        /// followed entity, NaN included, becomes the owner's position. A direction outside 0–3
        /// becomes the followed entity's facing. Example: {5000, 0, 7, 12} with the player at the
        /// origin fires from the owner, in the player's facing, with ID 12.
        /// </summary>
        public override void RequestFromClient (byte byInstructionID, params float[] afParams) {
            if (byInstructionID==0) {
                if (afParams==null || afParams.Length<4 || xFollowView==null) {
                    return;
                }
                Vector2 v2Pos=new Vector2(afParams[0], afParams[1]);
                if (!(Vector2.Distance(v2Pos, xFollowView.xEntity.xTransform.v2Pos)<=400)) {
                    v2Pos=xOwner.xTransform.v2Pos;
                }
                byte byDir=xFollowView.xEntity.byAnimationDirection;
                if (afParams[2]>=0 && afParams[2]<=3) {
                    byDir=(byte) afParams[2];
                }
                ShootFireball(v2Pos, byDir, (byte) afParams[3]);
            }
        }
        /// <summary>
        /// Outside instruction 0 applies the same box widening as server instruction 0.
        /// </summary>
        public override void OnGenericOutsideInstruction(int iID)
        {
            if (iID==0) {
                ((BoxCollider) xOwner.xCollisionComponent.xMovementCollider).iWidth=40;
            }
        }
    }
}
