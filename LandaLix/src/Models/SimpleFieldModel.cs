/*
 * Models a plain wall field, which can also be an inner block of an overlay. It adds the relative
 * fractions and ZOrderIndex that OverlayFieldModel writes and reads, and these are serialized.
 * OwnerField, the link to a containing field, is not serialized.
 */
using System.Windows;
using System.Xml.Serialization;

namespace LandaLix.Models
{
    public class SimpleFieldModel : FieldModel
    {
        [XmlIgnore]
        public FieldModel OwnerField { get; set; }
        public double LeftRel { get; set; }
        public double TopRel { get; set; }
        public double WidthRel { get; set; }
        public double HeightRel { get; set; }
        public int ZOrderIndex { get; set; }

        /// <summary>
        /// Необходимый конструктор без параметров для XmlSerializer.
        /// </summary>
        public SimpleFieldModel() : base() { }

        public SimpleFieldModel(string id) : base(id) { }
        public SimpleFieldModel(WallGridModel owner, string id, int x, int y, int width, int height, int videoInputIndex, double scaleX = 1, double scaleY = 1) 
            : base(owner, id, x, y, width, height, videoInputIndex, scaleX, scaleY) { }

        public SimpleFieldModel(WallGridModel owner, string id, Int32Rect field, int videoInputIndex, double scaleX = 1, double scaleY = 1) 
            :this(owner, id, field.X, field.Y, field.Width, field.Height, videoInputIndex, scaleX, scaleY) { }
        /// <summary>
        /// Builds an inner block. OwnerWall stays null and OwnerField points to the containing
        /// field instead.
        /// </summary>
        public SimpleFieldModel(FieldModel owner, string id, Int32Rect field, int videoInputIndex, double scaleX = 1, double scaleY = 1)
            : this((WallGridModel)null, id, field.X, field.Y, field.Width, field.Height, videoInputIndex, scaleX, scaleY)
        {
            this.OwnerField = owner;
        }

        /// <summary>
        /// The relative fractions and ZOrderIndex are copied only from another SimpleFieldModel;
        /// otherwise they stay 0. Handlers are copied, but LinearPositions is not.
        /// </summary>
        public SimpleFieldModel(FieldModel field, double scaleX = 1.0, double scaleY = 1.0) 
            : this(field.OwnerWall, field.Id, field.Field.X, field.Field.Y, field.Field.Width, field.Field.Height, field.VideoInputIndex, scaleX, scaleY)
        {
            IsSelected = field.IsSelected;
            if (field is SimpleFieldModel)
            {
                LeftRel = (field as SimpleFieldModel).LeftRel;
                TopRel = (field as SimpleFieldModel).TopRel;
                WidthRel = (field as SimpleFieldModel).WidthRel;
                HeightRel = (field as SimpleFieldModel).HeightRel;
                ZOrderIndex = (field as SimpleFieldModel).ZOrderIndex;
            }
            EditSizePositionHandler = field.EditSizePositionHandler;
            MoveFinishedHandler = field.MoveFinishedHandler;
            MaximizeHandler = field.MaximizeHandler;
            OccupyHandler = field.OccupyHandler;
            CBDModeHandler = field.CBDModeHandler;
            CloseHandler = field.CloseHandler;
        }
        /// <summary>
        /// Empty override, so resizing a plain field repositions nothing inside it.
        /// </summary>
        public override void UpdateResize()
        {
            
        }
    }
}
