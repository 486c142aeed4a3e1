/*
 * Adds a furniture item that changes skin with the season effect and goes back to its own chosen
 * skin when the effect ends. Create adds the inner entity to the SeasonChangeBagman's
 * affected-entity map, and removal takes it out. The nested entity's OnSeasonChanged maps each
 * render pass to a season skin, or for None back to the original. byOriginalSeason records the
 * last skin chosen outside a season change and is saved and loaded with the extra data.
 */
using System.Collections.Generic;

using Watchers;

namespace SoG
{
    public class TempleOfSeasonsFurniture : DynamicHousingItem
    {
        public class SeasonChangeHousingItem : BasicDynamicHousingItem
        {
            TempleOfSeasonsFurniture xOwner;
            
            /// <summary>
            /// Holds the owning item so season passes can change the owner's skin.
            /// </summary>
            public SeasonChangeHousingItem(TempleOfSeasonsFurniture xOwner) { this.xOwner = xOwner; }

            public override void Update()
            {
                base.Update();
            }

            public void OnSeasonChanged(RenderMaster.PlayfieldRenderPass enPass)
            {
                if (enPass == RenderMaster.PlayfieldRenderPass.Season_Fall)
                { xOwner.SetSeasonSkin("fall"); }
                if (enPass == RenderMaster.PlayfieldRenderPass.Season_Summer)
                { xOwner.SetSeasonSkin("summer"); }
                if (enPass == RenderMaster.PlayfieldRenderPass.Season_Winter)
                { xOwner.SetSeasonSkin("winter"); }
                if (enPass == RenderMaster.PlayfieldRenderPass.None)
                { xOwner.RevertToOriginal(); }
            }
        }

        private byte byOriginalSeason;

        /// <summary>
        /// Marks a season-driven change so SetNewSkin leaves byOriginalSeason alone. It is set and
        /// cleared around the single call.
        /// </summary>
        bool bChangeIsSeasonLol = false;
        public void SetSeasonSkin(string s)
        {
            bChangeIsSeasonLol = true;
            this.SetNewSkin(s);
            bChangeIsSeasonLol = false;
        }

        public void RevertToOriginal()
        {
            // Codes are 0 summer, 1 fall and 2 winter. Any other value leaves the current skin as
            // it is.
            if (byOriginalSeason == 0) SetNewSkin("summer");
            else if (byOriginalSeason == 1) SetNewSkin("fall");
            else if (byOriginalSeason == 2) SetNewSkin("winter");
        }

        public override void SetNewSkin(string sNewSkin)
        {
            base.SetNewSkin(sNewSkin);
            // Skin names other than the three seasons leave byOriginalSeason unchanged.
            if (!bChangeIsSeasonLol)
            {
                if (sNewSkin == "summer") byOriginalSeason = 0;
                else if (sNewSkin == "fall") byOriginalSeason = 1;
                else if (sNewSkin == "winter") byOriginalSeason = 2;
            }
        }

        protected override void WriteExtraData(System.IO.BinaryWriter data)
        {
            base.WriteExtraData(data);
            data.Write(byOriginalSeason);
        }

        protected override void ReadExtraData(System.IO.BinaryReader data)
        {
            base.ReadExtraData(data);
            byOriginalSeason = data.ReadByte();
            if (dsxFurnitureSkins.Count > 0)
            {
                // The saved byte is used directly as an index into lsSkinListOrder. SetNewSkin
                // then rewrites byOriginalSeason from that skin's name.
                sCurrentSkin = lsSkinListOrder[byOriginalSeason];
                SetNewSkin(sCurrentSkin);
            }
        }

        public TempleOfSeasonsFurniture()
        {
            xEntity = new SeasonChangeHousingItem(this);
        }

        public override void Create(bool bInHouse)
        {
            base.Create(bInHouse);
            Bagmen.SeasonChangeBagman xBag = Program.game._EntityMaster_GetBagmanOfType<Bagmen.SeasonChangeBagman>();
            // Starts at None and overwrites any earlier entry for this entity.
            xBag.dxenAffectedEntities[xEntity] = RenderMaster.PlayfieldRenderPass.None;
        }

        public override void OnSuccessfulRemove(bool bInHouse)
        {
            base.OnSuccessfulRemove(bInHouse);
            Bagmen.SeasonChangeBagman xBag = Program.game._EntityMaster_GetBagmanOfType<Bagmen.SeasonChangeBagman>();
            xBag.dxenAffectedEntities.Remove(xEntity);
        }
    }
}
