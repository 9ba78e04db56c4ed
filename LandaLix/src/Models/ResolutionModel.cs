namespace LandaLix.Models
{
    /// <summary>
    /// Модель разрешения экрана.
    /// </summary>
    public class ResolutionModel : BaseViewModel
    {        
        private int width;
        /// <summary>
        /// Ширина в количестве точек.
        /// </summary>
        public int Width 
        {
            get 
            {
                return this.width;
            }
            // Width and Height setters always rebuild the name, for example 1920 and 1080 give
            // "1920 x 1080".
            set 
            {
                this.width = value;
                UpdateResolutionName();
            } 
        }

        private int height;
        /// <summary>
        /// Высота в количестве точек.
        /// </summary>
        public int Height 
        { 
            get
            {
                return this.height;
            }
            set
            {
                this.height = value;
                UpdateResolutionName();
            }
        }

        private string resolutionName;
        /// <summary>
        /// Название разрешения экрана.
        /// </summary>
        public string ResolutionName
        {
            get
            {
                return resolutionName;
            }
            set
            {                
                if (resolutionName != value)
                {
                    resolutionName = value;
                    NotifyPropertyChanged("ResolutionName");
                }
            }
        }

        private void UpdateResolutionName()
        {
            ResolutionName = string.Format("{0} x {1}", Width, Height);
        }

        /// <summary>
        /// Конструктор модели разрешения экрана.
        /// </summary>
        /// <param name="width">Ширина в точках.</param>
        /// <param name="height">Высота в точках.</param>
        public ResolutionModel(int width, int height)
        {
            // Setting Width first briefly produces a name with height 0; only the final name
            // matters.
            this.Width = width; this.Height = height;
        }

        /// <summary>
        /// Конструктор копирования.
        /// </summary>
        /// <param name="resolutionModel">Копируемое разрешение экрана.</param>
        public ResolutionModel(ResolutionModel resolutionModel)
        {
            this.Width = resolutionModel.Width;
            this.Height = resolutionModel.Height;
        }

        /// <summary>
        /// Сравнивает с указанным разрешением экрана.
        /// </summary>
        /// <param name="resolutionModel">Сравниваемое разрешение экрана.</param>
        /// <returns>Совпадают ли ширина и высота.</returns>
        public bool IsTheSameAs(ResolutionModel resolutionModel)
        {
            return Width == resolutionModel.Width && Height == resolutionModel.Height;
        }
    }
}
