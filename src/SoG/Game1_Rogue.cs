using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
#if WINDOWS
using Steamworks;
#endif
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using System.Windows.Forms;
using System.Linq.Expressions;
using System.Net.Sockets;
using System.Security.Cryptography;
using Microsoft.Win32;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Lidgren.Network;
using System.Security.AccessControl;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public partial class Game1
    {
        public void _RogueLike_SetupFlyingTempleScene(int iVariant)
        {
            RogueLikeMode.Room xCurrentRoom = xGameSessionData.xRogueLikeSession.xCurrentRoom;
            RogueLikeMode.Floor xCurrentFloor = xGameSessionData.xRogueLikeSession.xCurrentFloor;

            Bagmen.OpenGatesAtEnemyClear u = new Bagmen.OpenGatesAtEnemyClear();
            _EntityMaster_AddBagman(u);

            List<Vector2> lvec = new List<Vector2>();
            List<Vector2> lvecSlate = new List<Vector2>();
            List<Vector2> lvecCandle = new List<Vector2>();
            if (xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.None)
            {
                if (!xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                {
                    xSoundSystem.PlayTrackableInterfaceCue("FlyingFortress_WallEffect");
                    if (iVariant == 0)
                    {
                        xCurrentRoom.recSpawnRectangle = new Rectangle(229, 157, 182, 122);
                        xCurrentRoom.recBounds = new Rectangle(168, 126, 310, 182);

                        StaticRenderComponent ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/StartVillage/Paralaxie"), new TransformComponent(new Vector2(0, 0)));
                        ssssh.v2Offset = Vector2.Zero;
                        xRenderMaster.RegisterBelowSorted(ssssh);

                        ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Inside01"), new TransformComponent(new Vector2(0, 0)));
                        ssssh.v2Offset = Vector2.Zero;
                        xRenderMaster.RegisterBelowSorted(ssssh);

                        _EffectMaster_AddEffect(new _Effect_GlowTrail(Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant01MainLightTrail"), new Vector2(161, 38) + Vector2.Zero, new Color(191, 255, 241), 0.16f, 3, 300));

                        //North Bounds
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(300, 106, 41, 16), Level.ZoneEnum.RogueLike_ZoneNorth, 3));
                        }
                        else
                        {
                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/DoorRubble"), new TransformComponent(new Vector2(291, 71)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                        }

                        //East Bounds
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(516, 177, 16, 42), Level.ZoneEnum.RogueLike_ZoneEast, 4));

                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant01ExitRight"), new TransformComponent(new Vector2(478, 28)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);

                            _EffectMaster_AddEffect(new _Effect_GlowTrail(Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant01RightLightTrail"), new Vector2(483, 105) + Vector2.Zero, new Color(191, 255, 241), 0.16f, 3, 300));
                        }

                        //South Bounds
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(290, 324, 62, 16), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
                        }
                        else
                        {
                            xRenderMaster.RegisterBelowSorted(new OverlayRenderComponent(new Rectangle(270, 312, 121, 38), new Color(19, 23, 27)));
                        }

                        //West Bounds
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(111, 177, 16, 42), Level.ZoneEnum.RogueLike_ZoneWest, 2));

                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant01ExitLeft"), new TransformComponent(new Vector2(107, 26)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);

                            _EffectMaster_AddEffect(new _Effect_GlowTrail(Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant01LeftLightTrail"), new Vector2(111, 105) + Vector2.Zero, new Color(191, 255, 241), 0.16f, 3, 300));
                        }

                        lvec.Add(new Vector2(114, 157));
                        lvecSlate.Add(new Vector2(121, 231));
                        lvecCandle.Add(new Vector2(127, 183));
                        

                    }
                    else if (iVariant == 1)
                    {
                        xCurrentRoom.recSpawnRectangle = new Rectangle(269, 183, 114, 81);
                        xCurrentRoom.recBounds = new Rectangle(198, 120, 247, 201);

                        StaticRenderComponent ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Inside02"), new TransformComponent(new Vector2(0, 0)));
                        ssssh.v2Offset = Vector2.Zero;
                        xRenderMaster.RegisterBelowSorted(ssssh);

                        _EffectMaster_AddEffect(new _Effect_GlowTrail(Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant02MainLightTrail"), new Vector2(196, 35) + Vector2.Zero, new Color(191, 255, 241), 0.16f, 3, 360));

                        //North Bounds
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(300, 104, 40, 16), Level.ZoneEnum.RogueLike_ZoneNorth, 3));
                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/DoorUp"), new TransformComponent(new Vector2(290, 67)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);

                        }
                        else if (xCurrentRoom.iRandSeed % 100 < 30)
                        {
                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/DoorRubble"), new TransformComponent(new Vector2(290, 67)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/DoorRubble"), new TransformComponent(new Vector2(290, 67)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                        }

                        //East
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(480, 172, 16, 44), Level.ZoneEnum.RogueLike_ZoneEast, 4));

                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant02ExitRight"), new TransformComponent(new Vector2(443, 23)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);

                            _EffectMaster_AddEffect(new _Effect_GlowTrail(Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant01RightLightTrail"), new Vector2(448, 100) + Vector2.Zero, new Color(191, 255, 241), 0.16f, 3, 300));
                        }

                        //South
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(291, 334, 60, 16), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
                        }
                        else
                        {
                            xRenderMaster.RegisterBelowSorted(new OverlayRenderComponent(new Rectangle(274, 322, 97, 33), new Color(19, 23, 27)));

                        }

                        //West
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(146, 174, 12, 40), Level.ZoneEnum.RogueLike_ZoneWest, 2));

                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant02ExitLeft"), new TransformComponent(new Vector2(142, 21)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);

                            _EffectMaster_AddEffect(new _Effect_GlowTrail(Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant01LeftLightTrail"), new Vector2(146, 100) + Vector2.Zero, new Color(191, 255, 241), 0.16f, 3, 300));
                        }

                        lvec.Add(new Vector2(114, 157));
                        lvecSlate.Add(new Vector2(121, 231));
                        lvecCandle.Add(new Vector2(127, 183));


                    }
                    else if (iVariant == 2)
                    {
                        xCurrentRoom.recSpawnRectangle = new Rectangle(260, 198, 131, 68);
                        xCurrentRoom.recBounds = new Rectangle(210, 151, 221, 159);

                        bool variantCollider = xCurrentRoom.iRandSeed % 100 <= 25; //clamp to 25% to match background size
                        string ssbg = "Bkg/ZoneX_RogueLike/FlyingFortress/Inside03";
                        if (variantCollider)
                        {
                            ssbg += "b";
                            SphereCollider s9 = new SphereCollider(75, new Vector2(214, 331), 0, null);
                            xCollisionMaster.RegisterStaticCollider(s9);
                        }

                        StaticRenderComponent ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>(ssbg), new TransformComponent(new Vector2(0, 0)));
                        ssssh.v2Offset = Vector2.Zero;
                        xRenderMaster.RegisterBelowSorted(ssssh);

                        _EffectMaster_AddEffect(new _Effect_GlowTrail(Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant03MainLightTrail"), new Vector2(205, 61), new Color(191, 255, 241), 0.16f, 3, 360));

                        //North
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(349, 129, 38, 12), Level.ZoneEnum.RogueLike_ZoneNorth, 3));

                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/DoorUp"), new TransformComponent(new Vector2(338, 88)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);

                        }
                        else if (xCurrentRoom.iRandSeed % 100 < 30)
                        {
                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/DoorRubble"), new TransformComponent(new Vector2(338, 88)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/DoorRubble"), new TransformComponent(new Vector2(338, 88)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                        }

                        //East
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(475, 189, 12, 40), Level.ZoneEnum.RogueLike_ZoneEast, 4));

                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant03ExitRight"), new TransformComponent(new Vector2(430, 38)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);

                            _EffectMaster_AddEffect(new _Effect_GlowTrail(Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant01RightLightTrail"), new Vector2(439, 115) + Vector2.Zero, new Color(191, 255, 241), 0.16f, 3, 300));
                        }

                        //South
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(297, 328, 48, 12), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
                        }
                        else
                        {
                            xRenderMaster.RegisterBelowSorted(new OverlayRenderComponent(new Rectangle(281, 312, 84, 34), new Color(19, 23, 27)));
                        }

                        //West
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(155, 189, 12, 40), Level.ZoneEnum.RogueLike_ZoneWest, 2));

                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant03ExitLeft"), new TransformComponent(new Vector2(151, 36)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);

                            _EffectMaster_AddEffect(new _Effect_GlowTrail(Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant01LeftLightTrail"), new Vector2(155, 115) + Vector2.Zero, new Color(191, 255, 241), 0.16f, 3, 300));
                        }


                        lvec.Add(new Vector2(114, 157));
                        lvecSlate.Add(new Vector2(121, 231));
                        lvecCandle.Add(new Vector2(127, 183));

                    }
                    else if(iVariant == 3)
                    {
                        xCurrentRoom.recSpawnRectangle = new Rectangle(227, 212, 192, 39);
                        xCurrentRoom.recBounds = new Rectangle(172, 174, 301, 118);


                        string ssbg = "Bkg/ZoneX_RogueLike/FlyingFortress/Inside04";

                        StaticRenderComponent ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>(ssbg), new TransformComponent(new Vector2(0, 0)));
                        ssssh.v2Offset = Vector2.Zero;
                        xRenderMaster.RegisterBelowSorted(ssssh);

                        _EffectMaster_AddEffect(new _Effect_GlowTrail(Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant04MainLightTrail"), new Vector2(168, 92) + Vector2.Zero, new Color(191,255,241), 0.16f, 3, 360));

                        //North
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(305, 161, 39, 11), Level.ZoneEnum.RogueLike_ZoneNorth, 3));
                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/DoorUp"), new TransformComponent(new Vector2(295, 119)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);

                        }
                        else if (xCurrentRoom.iRandSeed % 100 < 30 && xCurrentRoom.enRoomType != RogueLikeMode.Room.RoomTypes.Challenge)
                        {
                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/DoorRubble"), new TransformComponent(new Vector2(295, 119)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/DoorRubble"), new TransformComponent(new Vector2(295, 119)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                        }

                        //East
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(518, 202, 11, 40), Level.ZoneEnum.RogueLike_ZoneEast, 4));

                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant04ExitRight"), new TransformComponent(new Vector2(475, 76)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);

                            _EffectMaster_AddEffect(new _Effect_GlowTrail(Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant04RightLightTrail"), new Vector2(481, 134) + Vector2.Zero, new Color(191, 255, 241), 0.16f, 3, 300));
                        }

                        //South
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(293, 311, 60, 11), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
                        }
                        else
                        {
                            xRenderMaster.RegisterBelowSorted(new OverlayRenderComponent(new Rectangle(278, 294, 91, 32), new Color(19, 23, 27)));

                        }

                        //West
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(118, 200, 11, 42), Level.ZoneEnum.RogueLike_ZoneWest, 2));

                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant04ExitLeft"), new TransformComponent(new Vector2(102, 62)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);

                            _EffectMaster_AddEffect(new _Effect_GlowTrail(Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant04LeftLightTrail"), new Vector2(118, 134)+Vector2.Zero, new Color(191, 255, 241), 0.16f, 3, 300));
                        }


                        lvec.Add(new Vector2(114, 157));
                        lvecSlate.Add(new Vector2(121, 231));
                        lvecCandle.Add(new Vector2(127, 183));
                    }
                    else if (iVariant == 4)
                    {
                        xCurrentRoom.recSpawnRectangle = new Rectangle(236, 214, 172, 55);
                        xCurrentRoom.recBounds = new Rectangle(177, 172, 282, 127);


                        string ssbg = "Bkg/ZoneX_RogueLike/FlyingFortress/Inside05";

                        StaticRenderComponent ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>(ssbg), new TransformComponent(new Vector2(0, 0)));
                        ssssh.v2Offset = Vector2.Zero;
                        xRenderMaster.RegisterBelowSorted(ssssh);

                        _EffectMaster_AddEffect(new _Effect_GlowTrail(Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant05MainLightTrail"), new Vector2(170, 81) + Vector2.Zero, new Color(191, 255, 241), 0.16f, 3, 360));


                        //North
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(237, 158, 40, 12), Level.ZoneEnum.RogueLike_ZoneNorth, 3));
                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/DoorUp"), new TransformComponent(new Vector2(228, 116)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);

                        }
                        else if (xCurrentRoom.iRandSeed % 100 < 20)
                        {
                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/DoorRubble"), new TransformComponent(new Vector2(228, 116)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/DoorRubble"), new TransformComponent(new Vector2(228, 116)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                        }

                        //East
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(505, 199, 13, 40), Level.ZoneEnum.RogueLike_ZoneEast, 4));

                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant05ExitRight"), new TransformComponent(new Vector2(464, 72)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);

                            _EffectMaster_AddEffect(new _Effect_GlowTrail(Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant04RightLightTrail"), new Vector2(469, 131) + Vector2.Zero, new Color(191, 255, 241), 0.16f, 3, 300));
                        }

                        //South
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(288, 318, 60, 12), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
                        }
                        else
                        {
                            xRenderMaster.RegisterBelowSorted(new OverlayRenderComponent(new Rectangle(262, 302, 113, 35), new Color(19, 23, 27)));

                        }

                        //West
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(120, 197, 12, 42), Level.ZoneEnum.RogueLike_ZoneWest, 2));

                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant05ExitLeft"), new TransformComponent(new Vector2(111, 72)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);

                            _EffectMaster_AddEffect(new _Effect_GlowTrail(Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant04LeftLightTrail"), new Vector2(120, 131)+Vector2.Zero, new Color(191, 255, 241), 0.16f, 3, 300));
                        }


                        lvec.Add(new Vector2(114, 157));
                        lvecSlate.Add(new Vector2(121, 231));
                        lvecCandle.Add(new Vector2(127, 183));


                    }
                    else if (iVariant == 5)
                    {
                        xCurrentRoom.recSpawnRectangle = new Rectangle(220, 155, 198, 123);
                        xCurrentRoom.recBounds = new Rectangle(168, 115, 298, 195);


                        string ssbg = "Bkg/ZoneX_RogueLike/FlyingFortress/Inside06";

                        StaticRenderComponent ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>(ssbg), new TransformComponent(new Vector2(0, 0)));
                        ssssh.v2Offset = Vector2.Zero;
                        xRenderMaster.RegisterBelowSorted(ssssh);

                        _EffectMaster_AddEffect(new _Effect_GlowTrail(Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant04MainLightTrail"), new Vector2(161, 32) + Vector2.Zero, new Color(191, 255, 241), 0.16f, 3, 360));


                        //North
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(297, 96, 41, 12), Level.ZoneEnum.RogueLike_ZoneNorth, 3));
                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/DoorUp"), new TransformComponent(new Vector2(288, 59)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);

                        }
                        else if (xCurrentRoom.iRandSeed % 100 < 20)
                        {
                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/DoorRubble"), new TransformComponent(new Vector2(288, 59)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/DoorRubble"), new TransformComponent(new Vector2(288, 59)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                        }

                        //East
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(479, 189, 12, 41), Level.ZoneEnum.RogueLike_ZoneEast, 4));

                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant06ExitRight"), new TransformComponent(new Vector2(468, 15)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);

                            _EffectMaster_AddEffect(new _Effect_GlowTrail(Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant04RightLightTrail"), new Vector2(474, 122) + Vector2.Zero, new Color(191, 255, 241), 0.16f, 3, 300));
                        }

                        //South
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(284, 330, 64, 12), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
                        }
                        else
                        {
                            xRenderMaster.RegisterBelowSorted(new OverlayRenderComponent(new Rectangle(268, 314, 97, 31), new Color(19, 23, 27)));

                        }

                        //West
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(142, 190, 12, 41), Level.ZoneEnum.RogueLike_ZoneWest, 2));

                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant06ExitLeft"), new TransformComponent(new Vector2(70, 16)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);

                            _EffectMaster_AddEffect(new _Effect_GlowTrail(Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant04LeftLightTrail"), new Vector2(111, 122) + Vector2.Zero, new Color(191, 255, 241), 0.16f, 3, 300));
                        }


                        lvec.Add(new Vector2(114, 157));
                        lvecSlate.Add(new Vector2(121, 231));
                        lvecCandle.Add(new Vector2(127, 183));


                    }
                    else if (iVariant == 6)
                    {
                        xCurrentRoom.recSpawnRectangle = new Rectangle(220, 155, 198, 123);
                        xCurrentRoom.recBounds = new Rectangle(117, 108, 402, 208);


                        string ssbg = "Bkg/ZoneX_RogueLike/FlyingFortress/Inside07";

                        StaticRenderComponent ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>(ssbg), new TransformComponent(new Vector2(0, 0)));
                        ssssh.v2Offset = Vector2.Zero;
                        xRenderMaster.RegisterBelowSorted(ssssh);

                        _EffectMaster_AddEffect(new _Effect_GlowTrail(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/Unique/lighttrails_leftcrystalchallenge"), new Vector2(113, 19) + Vector2.Zero, new Color(191, 255, 241), 0.14f, 3, 300));


                        //North
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(299, 83, 39, 12), Level.ZoneEnum.RogueLike_ZoneNorth, 3));
                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/DoorUp"), new TransformComponent(new Vector2(289, 46)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);

                        }
                        else if (xCurrentRoom.iRandSeed % 100 < 20)
                        {
                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/DoorRubble"), new TransformComponent(new Vector2(289, 46)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/DoorRubble"), new TransformComponent(new Vector2(289, 46)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                        }

                        //East
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(532, 189, 12, 40), Level.ZoneEnum.RogueLike_ZoneEast, 4));

                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant07ExitRight"), new TransformComponent(new Vector2(523, 3)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);

                            _EffectMaster_AddEffect(new _Effect_GlowTrail(Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant04RightLightTrail"), new Vector2(529, 121) + Vector2.Zero, new Color(191, 255, 241), 0.16f, 3, 300));
                        }

                        //South
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(287, 338, 60, 12), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
                        }
                        else
                        {
                            xRenderMaster.RegisterBelowSorted(new OverlayRenderComponent(new Rectangle(270, 322, 93, 32), new Color(19, 23, 27)));

                        }

                        //West
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(92, 189, 12, 40), Level.ZoneEnum.RogueLike_ZoneWest, 2));

                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant07ExitLeft"), new TransformComponent(new Vector2(19, 3)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);

                            _EffectMaster_AddEffect(new _Effect_GlowTrail(Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant04LeftLightTrail"), new Vector2(60, 121) + Vector2.Zero, new Color(191, 255, 241), 0.16f, 3, 300));
                        }


                        lvec.Add(new Vector2(114, 157));
                        lvecSlate.Add(new Vector2(121, 231));
                        lvecCandle.Add(new Vector2(127, 183));

                    }
                    else if (iVariant == 7)
                    {
                        xCurrentRoom.recSpawnRectangle = new Rectangle(147, 166, 377, 128);
                        xCurrentRoom.recBounds = new Rectangle(82, 140, 475, 179);


                        string ssbg = "Bkg/ZoneX_RogueLike/FlyingFortress/Inside08";

                        StaticRenderComponent ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>(ssbg), new TransformComponent(new Vector2(0, 0)));
                        ssssh.v2Offset = Vector2.Zero;
                        xRenderMaster.RegisterBelowSorted(ssssh);

                        _EffectMaster_AddEffect(new _Effect_GlowTrail(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/Unique/lighttrails_leftcrystalchallenge"), new Vector2(115, 55) + Vector2.Zero, new Color(191, 255, 241), 0.14f, 3, 300));


                        //North
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(301, 118, 39, 12), Level.ZoneEnum.RogueLike_ZoneNorth, 3));
                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/DoorUp"), new TransformComponent(new Vector2(291, 82)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);

                        }
                        else if (xCurrentRoom.iRandSeed % 100 < 20)
                        {
                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/DoorRubble"), new TransformComponent(new Vector2(291, 82)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/DoorRubble"), new TransformComponent(new Vector2(291, 82)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                        }

                        //East
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(575, 207, 12, 40), Level.ZoneEnum.RogueLike_ZoneEast, 4));

                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant08ExitRight"), new TransformComponent(new Vector2(559, 39)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);

                            _EffectMaster_AddEffect(new _Effect_GlowTrail(Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant04RightLightTrail"), new Vector2(565, 139) + Vector2.Zero, new Color(191, 255, 241), 0.16f, 3, 300));
                        }

                        //South
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(289, 338, 60, 12), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
                        }
                        else
                        {
                            xRenderMaster.RegisterBelowSorted(new OverlayRenderComponent(new Rectangle(268, 322, 106, 37), new Color(19, 23, 27)));

                        }

                        //West
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(54, 207, 12, 40), Level.ZoneEnum.RogueLike_ZoneWest, 2));

                            ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant08ExitLeft"), new TransformComponent(new Vector2(0, 39)));
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);

                            _EffectMaster_AddEffect(new _Effect_GlowTrail(Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Variant04LeftLightTrail"), new Vector2(27, 139) + Vector2.Zero, new Color(191, 255, 241), 0.16f, 3, 300));
                        }


                        lvec.Add(new Vector2(114, 157));
                        lvecSlate.Add(new Vector2(121, 231));
                        lvecCandle.Add(new Vector2(127, 183));

                    }







                }
                else
                {
                    iVariant = iVariant % 5;
                    bool hasChest = false;
                    if (iVariant == 0)
                    {
                        xCurrentRoom.recSpawnRectangle = new Rectangle(240, 161, 167, 70);
                        xCurrentRoom.recBounds = new Rectangle(186, 121, 271, 146);

                        StaticRenderComponent ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Outside01"), new TransformComponent(new Vector2(0, 0)));
                        ssssh.v2Offset = Vector2.Zero;
                        xRenderMaster.RegisterBelowSorted(ssssh);



                        if (xCurrentRoom.enRoomType == RogueLikeMode.Room.RoomTypes.StartingRoom && xGameSessionData.xRogueLikeSession.iCurrentFloor == 4)
                        {
                            _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.FortressElevatorHead, new Vector2(320, 252));
                        }


                        //North
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(347, 95, 70, 12), Level.ZoneEnum.RogueLike_ZoneNorth, 3));

                            if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside01_BridgeTop"), new TransformComponent(new Vector2(325, 0)));
                            }                               
                            else
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside01_TempleTop"), new TransformComponent(new Vector2(138, 0)));
                            }
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                        }
                        //East
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(467, 165, 12, 40), Level.ZoneEnum.RogueLike_ZoneEast, 4));

                            if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside01_BridgeRight"), new TransformComponent(new Vector2(460, 142)));
                            }
                            else
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside01_TempleRight"), new TransformComponent(new Vector2(463, 0)));
                            }
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                        }
                        //South
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null || hasChest)
                        {
                            if (!hasChest) //If this is a chest room, there should be no bounds to prevent stuff from leaving and avoiding the chest
                            {
                                xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(293, 287, 53, 12), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
                            }
                            if (hasChest || xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside01_BridgeBot"), new TransformComponent(new Vector2(280, 275)));
                            }
                            else
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside01_TempleBot"), new TransformComponent(new Vector2(166, 275)));
                            }
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                        }
                        //West
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(168, 169, 12, 43), Level.ZoneEnum.RogueLike_ZoneWest, 2));

                            if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside01_BridgeLeft"), new TransformComponent(new Vector2(59, 148)));
                            }
                            else
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside01_TempleLeft"), new TransformComponent(new Vector2(-38, 0)));
                            }
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                        }

                        lvecSlate.Add(new Vector2(307, 322));
                        lvecSlate.Add(new Vector2(321, 318));
                        lvecSlate.Add(new Vector2(332, 315));
                        lvecSlate.Add(new Vector2(198, 326));
                        lvecSlate.Add(new Vector2(210, 336));
                        lvecSlate.Add(new Vector2(234, 334));
                        lvecSlate.Add(new Vector2(254, 336));
                        lvecSlate.Add(new Vector2(264, 336));
                        lvecSlate.Add(new Vector2(354, 318));
                        lvecSlate.Add(new Vector2(367, 316));
                        lvecSlate.Add(new Vector2(377, 312));
                        lvecSlate.Add(new Vector2(386, 308));
                        lvecSlate.Add(new Vector2(478, 176));
                        lvecSlate.Add(new Vector2(492, 164));


                        lvecCandle.Add(new Vector2(127, 183));

                    }
                    else if (iVariant == 1)
                    {
                        xCurrentRoom.recSpawnRectangle = new Rectangle(270, 160, 99, 83);
                        xCurrentRoom.recBounds = new Rectangle(225, 114, 191, 170);

                        StaticRenderComponent ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Outside02"), new TransformComponent(new Vector2(0, 0)));
                        ssssh.v2Offset = Vector2.Zero;
                        xRenderMaster.RegisterBelowSorted(ssssh);

                        //North
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(337, 82, 67, 12), Level.ZoneEnum.RogueLike_ZoneNorth, 3));
                            if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside02_BridgeTop"), new TransformComponent(new Vector2(314, 0)));
                            }
                            else
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside02_TempleTop"), new TransformComponent(new Vector2(127, 0)));
                            }
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                        }
                        //East
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(425, 167, 12, 37), Level.ZoneEnum.RogueLike_ZoneEast, 4));
                            if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside01_BridgeRight"), new TransformComponent(new Vector2(416, 142)));
                            }
                            else
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside01_TempleRight"), new TransformComponent(new Vector2(419, 0)));
                            }
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                        }
                        //South
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null || hasChest)
                        {
                            if (!hasChest) //If this is a chest room, there should be no bounds to prevent stuff from leaving and avoiding the chest
                            {
                                xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(280, 296, 57, 11), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
                            }
                            if (hasChest || xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside02_BridgeBot"), new TransformComponent(new Vector2(269, 287)));
                            }
                            else
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside02_TempleBot"), new TransformComponent(new Vector2(177, 287)));
                            }
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                        }
                        //West
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(203, 172, 12, 38), Level.ZoneEnum.RogueLike_ZoneWest, 2));
                            if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside01_BridgeLeft"), new TransformComponent(new Vector2(97, 148)));
                            }
                            else
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside01_TempleLeft"), new TransformComponent(new Vector2(0, 0)));
                            }
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                        }


                        lvec.Add(new Vector2(114, 157));
                        lvecSlate.Add(new Vector2(269, 335));
                        lvecSlate.Add(new Vector2(281, 337));
                        lvecSlate.Add(new Vector2(291, 336));
                        lvecSlate.Add(new Vector2(299, 333));
                        lvecSlate.Add(new Vector2(307, 331));
                        lvecSlate.Add(new Vector2(316, 328));
                        lvecSlate.Add(new Vector2(327, 327));
                        lvecSlate.Add(new Vector2(343, 325));
                        lvecSlate.Add(new Vector2(350, 323));
                        lvecSlate.Add(new Vector2(362, 320));
                        lvecSlate.Add(new Vector2(373, 318));


                        lvecCandle.Add(new Vector2(127, 183));

                    }
                    else if (iVariant == 2)
                    {
                        xCurrentRoom.recSpawnRectangle = new Rectangle(273, 166, 143, 60);
                        xCurrentRoom.recBounds = new Rectangle(216, 126, 244, 117);

                        StaticRenderComponent ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Outside03"), new TransformComponent(new Vector2(0, 0)));
                        ssssh.v2Offset = Vector2.Zero;
                        xRenderMaster.RegisterBelowSorted(ssssh);

                        //North
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(313, 88, 69, 12), Level.ZoneEnum.RogueLike_ZoneNorth, 3));
                            if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside03_BridgeTop"), new TransformComponent(new Vector2(292, 0)));
                            }
                            else
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside03_TempleTop"), new TransformComponent(new Vector2(105, 0)));
                            }
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                        }
                        //East
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(488, 169, 12, 39), Level.ZoneEnum.RogueLike_ZoneEast, 4));
                            if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside03_BridgeRight"), new TransformComponent(new Vector2(468, 155)));
                            }
                            else
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside03_TempleRight"), new TransformComponent(new Vector2(468, 0)));
                            }
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                        }
                        //South
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null || hasChest)
                        {
                            if (!hasChest) //If this is a chest room, there should be no bounds to prevent stuff from leaving and avoiding the chest
                            {
                                xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(350, 298, 59, 12), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
                            }
                            if (hasChest || xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside03_BridgeBot"), new TransformComponent(new Vector2(343, 272)));
                            }
                            else
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside03_TempleBot"), new TransformComponent(new Vector2(223, 272)));
                            }
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                        }
                        //West
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(168, 124, 12, 35), Level.ZoneEnum.RogueLike_ZoneWest, 2));
                            if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside03_BridgeLeft"), new TransformComponent(new Vector2(67, 106)));
                            }
                            else
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside03_TempleLeft"), new TransformComponent(new Vector2(0, 0)));
                            }
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                        }


                        lvec.Add(new Vector2(114, 157));
                        lvecSlate.Add(new Vector2(223, 287));
                        lvecSlate.Add(new Vector2(230, 290));
                        lvecSlate.Add(new Vector2(237, 293));
                        lvecSlate.Add(new Vector2(244, 295));
                        lvecSlate.Add(new Vector2(273, 299));
                        lvecSlate.Add(new Vector2(279, 302));
                        lvecSlate.Add(new Vector2(286, 304));
                        lvecSlate.Add(new Vector2(422, 323));
                        lvecSlate.Add(new Vector2(428, 321));
                        lvecSlate.Add(new Vector2(436, 317));
                      
                        

                        lvecCandle.Add(new Vector2(127, 183));

                    }
                    else if (iVariant == 3)
                    {
                        xCamera.OverrideViewPort(new Vector2(332, 220));
                        xCurrentRoom.recBounds = new Rectangle(197, 132, 275, 202);
                        xCurrentRoom.recSpawnRectangle = new Rectangle(237, 157, 209, 153);
                        StaticRenderComponent ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Outside04"), new TransformComponent(new Vector2(0, 0)));
                        ssssh.v2Offset = Vector2.Zero;
                        xRenderMaster.RegisterBelowSorted(ssssh);

                        //North
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(403, 83, 67, 12), Level.ZoneEnum.RogueLike_ZoneNorth, 3));
                            if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside04_BridgeTop"), new TransformComponent(new Vector2(380, 0)));
                            }
                            else
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside04_TempleTop"), new TransformComponent(new Vector2(193, 0)));
                            }
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                        }
                        //East
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(504, 204, 12, 37), Level.ZoneEnum.RogueLike_ZoneEast, 4));
                            if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside04_BridgeRight"), new TransformComponent(new Vector2(482, 177)));
                            }
                            else
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside04_TempleRight"), new TransformComponent(new Vector2(485, 0)));
                            }
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                        }
                        //South
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null || hasChest)
                        {
                            if (!hasChest) //If this is a chest room, there should be no bounds to prevent stuff from leaving and avoiding the chest
                            {
                                xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(311, 372, 57, 11), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
                            }
                            if (hasChest || xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside04_BridgeBot"), new TransformComponent(new Vector2(302, 346)));
                            }
                            else
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside04_TempleBot"), new TransformComponent(new Vector2(147, 346)));
                            }
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                        }
                        //West
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(158, 209, 12, 38), Level.ZoneEnum.RogueLike_ZoneWest, 2));
                            if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside04_BridgeLeft"), new TransformComponent(new Vector2(65, 181)));
                            }
                            else
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside04_TempleLeft"), new TransformComponent(new Vector2(0, 0)));
                            }
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                        }


                        lvec.Add(new Vector2(114, 157));
                        lvecSlate.Add(new Vector2(302, 394));
                        lvecSlate.Add(new Vector2(312, 396));
                        lvecSlate.Add(new Vector2(321, 395));
                        lvecSlate.Add(new Vector2(331, 392));
                        lvecSlate.Add(new Vector2(341, 390));
                        lvecSlate.Add(new Vector2(350, 386));
                        lvecSlate.Add(new Vector2(368, 385));
                        lvecSlate.Add(new Vector2(384, 381));
                        lvecSlate.Add(new Vector2(398, 379));
                        lvecSlate.Add(new Vector2(407, 377));
                        lvecSlate.Add(new Vector2(418, 378));
                        lvecSlate.Add(new Vector2(424, 380));
                        lvecSlate.Add(new Vector2(434, 378));
                      


                       
                        lvecCandle.Add(new Vector2(127, 183));

                    }
                    else if (iVariant == 4)
                    {
                        xCamera.OverrideViewPort(new Vector2(434, 167));
                        xCurrentRoom.recBounds = new Rectangle(257, 131, 374, 115);
                        xCurrentRoom.recSpawnRectangle = new Rectangle(327, 159, 263, 69);
                        StaticRenderComponent ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Outside05"), new TransformComponent(new Vector2(0, 0)));
                        ssssh.v2Offset = Vector2.Zero;
                        xRenderMaster.RegisterBelowSorted(ssssh);

                        //North
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(405, 80, 69, 12), Level.ZoneEnum.RogueLike_ZoneNorth, 3));
                            if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside05_BridgeTop"), new TransformComponent(new Vector2(383, 0)));
                            }
                            else
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside05_TempleTop"), new TransformComponent(new Vector2(196, 0)));
                            }
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                        }
                        //East
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(689, 170, 12, 39), Level.ZoneEnum.RogueLike_ZoneEast, 4));
                            if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside05_BridgeRight"), new TransformComponent(new Vector2(660, 155)));
                            }
                            else
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside05_TempleRight"), new TransformComponent(new Vector2(660, 0)));
                            }
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                        }
                        //South
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null || hasChest)
                        {
                            if (!hasChest) //If this is a chest room, there should be no bounds to prevent stuff from leaving and avoiding the chest
                            {
                                xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(441, 309, 59, 12), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
                            }
                            if (hasChest || xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside05_BridgeBot"), new TransformComponent(new Vector2(434, 272)));
                            }
                            else
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside05_TempleBot"), new TransformComponent(new Vector2(279, 272)));
                            }
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                        }
                        //West
                        if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest != null)
                        {
                            xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(168, 118, 12, 35), Level.ZoneEnum.RogueLike_ZoneWest, 2));
                            if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside05_BridgeLeft"), new TransformComponent(new Vector2(74, 100)));
                            }
                            else
                            {
                                ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/Props/Outside05_TempleLeft"), new TransformComponent(new Vector2(0, 0)));
                            }
                            ssssh.v2Offset = Vector2.Zero;
                            xRenderMaster.RegisterBelowSorted(ssssh);
                        }

                        lvec.Add(new Vector2(114, 157));
                        lvecSlate.Add(new Vector2(230, 280));
                        lvecSlate.Add(new Vector2(234, 282));
                        lvecSlate.Add(new Vector2(238, 284));
                        lvecSlate.Add(new Vector2(242, 286));
                        lvecSlate.Add(new Vector2(248, 288));
                        lvecSlate.Add(new Vector2(277, 291));
                        lvecSlate.Add(new Vector2(282, 293));
                        lvecSlate.Add(new Vector2(287, 296));
                        lvecSlate.Add(new Vector2(293, 298));
                        lvecSlate.Add(new Vector2(609, 323));
                        lvecSlate.Add(new Vector2(615, 322));
                        lvecSlate.Add(new Vector2(622, 319));
                        lvecSlate.Add(new Vector2(630, 316));



                        lvecCandle.Add(new Vector2(127, 183));
                    }
                    if (lvecSlate.Count > 0)
                    {
                        for (int jj = 0; jj < lvecSlate.Count; jj++)
                        {
                            int rand = RogueLikeMode.randLevelLoadStuff.Next(5);
                            if (rand < 3)
                            {
                                _EffectMaster_AddEffect(new SortedAnimated(lvecSlate[jj], (SortedAnimated.SortedAnimatedEffects)(rand + 3048), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                            }
                        }
                    }
                }

            }
            else
            {
                iVariant = iVariant % 5;
                if (xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.CrystalChallenge)
                {
                    xCurrentRoom.recSpawnRectangle = new Rectangle(240, 151, 167, 70);

                    StaticRenderComponent ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/CrystalRoom"), new TransformComponent(new Vector2(0, 0)));
                    ssssh.v2Offset = Vector2.Zero;
                    xRenderMaster.RegisterBelowSorted(ssssh);

                    if (xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                    {
                        xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(278, 349, 57, 11), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
                        xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(298, 50, 49, 12), Level.ZoneEnum.RogueLike_Transfer, 0));
                    }
                    else if(xGameSessionData.xRogueLikeSession.bInArenaPractice)
                    {
                        xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(302, 186, 20, 20), Level.ZoneEnum.RogueLike_Transfer, 0));
                    }

                    lvecSlate.Add(new Vector2(82, 318));
                    lvecSlate.Add(new Vector2(92, 326));
                    lvecSlate.Add(new Vector2(103, 329));
                    lvecSlate.Add(new Vector2(112, 330));
                    lvecSlate.Add(new Vector2(120, 329));
                    lvecSlate.Add(new Vector2(134, 327));
                    lvecSlate.Add(new Vector2(151, 331));
                    lvecSlate.Add(new Vector2(161, 333));
                    lvecSlate.Add(new Vector2(185, 334));
                    lvecSlate.Add(new Vector2(191, 337));
                    lvecSlate.Add(new Vector2(202, 341));
                    lvecSlate.Add(new Vector2(214, 344));
                    lvecSlate.Add(new Vector2(443, 336));
                    lvecSlate.Add(new Vector2(451, 337));
                    lvecSlate.Add(new Vector2(462, 335));
                    lvecSlate.Add(new Vector2(472, 331));
                    lvecSlate.Add(new Vector2(480, 328));
                    lvecSlate.Add(new Vector2(486, 325));
                    lvecSlate.Add(new Vector2(546, 249));
                    lvecSlate.Add(new Vector2(556, 246));

                    lvecCandle.Add(new Vector2(127, 183));

                }
                else if (xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.Phaseman)
                {
                    xCurrentRoom.recSpawnRectangle = new Rectangle(240, 161, 167, 70);

                    StaticRenderComponent ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/PhasemanRoom"), new TransformComponent(new Vector2(0, 0)));
                    ssssh.v2Offset = Vector2.Zero;
                    xRenderMaster.RegisterBelowSorted(ssssh);

                    if (xGameSessionData.xRogueLikeSession.bInArenaPractice)
                    {
                        xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(302, 186, 20, 20), Level.ZoneEnum.RogueLike_Transfer, 0)); //This will acutally return you to the arena entrance.
                    }
                    else
                    {
                        xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(278, 349, 57, 11), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
                        xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(298, 50, 49, 12), Level.ZoneEnum.RogueLike_Transfer, 0));
                    }

                    lvecSlate.Add(new Vector2(82, 318));
                    lvecSlate.Add(new Vector2(92, 326));
                    lvecSlate.Add(new Vector2(103, 329));
                    lvecSlate.Add(new Vector2(112, 330));
                    lvecSlate.Add(new Vector2(120, 329));
                    lvecSlate.Add(new Vector2(134, 327));
                    lvecSlate.Add(new Vector2(151, 331));
                    lvecSlate.Add(new Vector2(161, 333));
                    lvecSlate.Add(new Vector2(185, 334));
                    lvecSlate.Add(new Vector2(191, 337));
                    lvecSlate.Add(new Vector2(202, 341));
                    lvecSlate.Add(new Vector2(214, 344));
                    lvecSlate.Add(new Vector2(443, 336));
                    lvecSlate.Add(new Vector2(451, 337));
                    lvecSlate.Add(new Vector2(462, 335));
                    lvecSlate.Add(new Vector2(472, 331));
                    lvecSlate.Add(new Vector2(480, 328));
                    lvecSlate.Add(new Vector2(486, 325));
                    lvecSlate.Add(new Vector2(546, 249));
                    lvecSlate.Add(new Vector2(556, 246));

                    lvecCandle.Add(new Vector2(127, 183));

                }
                else if (xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.Gund4m)
                {
                    Program.game.xCamera.OverrideBounds(new Rectangle(0, 84, 640, 360));
                    xCurrentRoom.recSpawnRectangle = new Rectangle(240, 161, 167, 70);

                    StaticRenderComponent ssssh = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/FlyingFortress/GundamRoom"), new TransformComponent(new Vector2(0, 0)));
                    ssssh.v2Offset = Vector2.Zero;
                    xRenderMaster.RegisterBelowSorted(ssssh);

                    
                    if(xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth != null)
                        xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(286, 433, 65, 11), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
                    // A run leaves the floor where the arena practice's exit lies, the hole by the
                    // west wall (_RogueLike_InitBossRoom): nothing else made a way on (the jump's
                    // ground flag, 22003, has no handler and its scene no script).
                    if (!xGameSessionData.xRogueLikeSession.bInArenaPractice)
                        xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Microsoft.Xna.Framework.Rectangle(165, 393, 31, 16), Level.ZoneEnum.RogueLike_Transfer, 0));

                    lvecSlate.Add(new Vector2(223, 427));
                    lvecSlate.Add(new Vector2(229, 430));
                    lvecSlate.Add(new Vector2(235, 432));
                    lvecSlate.Add(new Vector2(242, 435));
                    lvecSlate.Add(new Vector2(249, 437));
                    lvecSlate.Add(new Vector2(261, 437));
                    lvecSlate.Add(new Vector2(271, 435));
                    lvecSlate.Add(new Vector2(359, 440));
                    lvecSlate.Add(new Vector2(377, 441));
                    lvecSlate.Add(new Vector2(397, 439));
                    lvecSlate.Add(new Vector2(407, 435));
                    lvecSlate.Add(new Vector2(417, 432));

                    lvecCandle.Add(new Vector2(127, 183));

                }








                if (lvecSlate.Count > 0)
                {
                    for (int jj = 0; jj < lvecSlate.Count; jj++)
                    {
                        int rand = RogueLikeMode.randLevelLoadStuff.Next(5);
                        if (rand < 3)
                        {
                            _EffectMaster_AddEffect(new SortedAnimated(lvecSlate[jj], (SortedAnimated.SortedAnimatedEffects)(rand + 3048), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        }
                    }
                }

            }

        }
    }
}
