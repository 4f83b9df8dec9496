/*
 * Extends the DevExpress card view so that its view and behavior option properties can be
 * assigned. Each setter ignores null and otherwise copies the listed settings one by one into the
 * view's existing options object, which the getter returns. Settings not listed keep their current
 * values. Because the properties are declared with new, code that holds the view as a CardView
 * uses the base properties instead.
 */
using DevExpress.XtraGrid.Views.Card;

namespace QuadeRia.Controls
{
    public class WPFCardView : CardView
    {
        /// <summary>
        /// Copies the card display settings, such as captions, empty fields, lines and the
        /// horizontal scroll bar, into the existing object.
        /// </summary>
        public new CardOptionsView OptionsView
        {
            get { return base.OptionsView; }
            set
            {
                if (value != null)
                {
                    base.OptionsView.AnimationType = value.AnimationType;
                    base.OptionsView.ShowCardCaption = value.ShowCardCaption;
                    base.OptionsView.ShowCardExpandButton = value.ShowCardExpandButton;
                    base.OptionsView.ShowEmptyFields = value.ShowEmptyFields;
                    base.OptionsView.ShowFieldCaptions = value.ShowFieldCaptions;
                    base.OptionsView.ShowFieldHints = value.ShowFieldHints;
                    base.OptionsView.ShowFilterPanelMode = value.ShowFilterPanelMode;
                    base.OptionsView.ShowHorzScrollBar = value.ShowHorzScrollBar;
                    base.OptionsView.ShowLines = value.ShowLines;
                    base.OptionsView.ShowQuickCustomizeButton = value.ShowQuickCustomizeButton;
                    base.OptionsView.ShowViewCaption = value.ShowViewCaption;
                }
            }
        }

        /// <summary>
        /// Copies editing, sizing and navigation settings. These include the card-specific ones,
        /// such as expand and collapse, auto focus of a new card, field auto height and use of the
        /// Tab key, together with the shared row-editing flags.
        /// </summary>
        public new CardOptionsBehavior OptionsBehavior
        {
            get { return base.OptionsBehavior; }
            set
            {
                if (value != null)
                {
                    base.OptionsBehavior.AllowExpandCollapse = value.AllowExpandCollapse;
                    base.OptionsBehavior.AutoFocusNewCard = value.AutoFocusNewCard;
                    base.OptionsBehavior.AutoHorzWidth = value.AutoHorzWidth;
                    base.OptionsBehavior.AllowAddRows = value.AllowAddRows;
                    base.OptionsBehavior.AllowDeleteRows = value.AllowDeleteRows;
                    base.OptionsBehavior.AutoPopulateColumns = value.AutoPopulateColumns;
                    base.OptionsBehavior.AutoSelectAllInEditor = value.AutoSelectAllInEditor;
                    base.OptionsBehavior.CacheValuesOnRowUpdating = value.CacheValuesOnRowUpdating;
                    base.OptionsBehavior.FieldAutoHeight = value.FieldAutoHeight;
                    base.OptionsBehavior.Editable = value.Editable;
                    base.OptionsBehavior.EditorShowMode = value.EditorShowMode;
                    base.OptionsBehavior.FocusLeaveOnTab = value.FocusLeaveOnTab;
                    base.OptionsBehavior.ImmediateUpdateRowPosition = value.ImmediateUpdateRowPosition;
                    base.OptionsBehavior.KeepFocusedRowOnUpdate = value.KeepFocusedRowOnUpdate;
                    base.OptionsBehavior.ReadOnly = value.ReadOnly;
                    base.OptionsBehavior.Sizeable = value.Sizeable;
                    base.OptionsBehavior.UseTabKey = value.UseTabKey;
                }
            }
        }
    }
}
