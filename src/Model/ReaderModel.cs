/*
 * A process-wide singleton, created on first access to Instance, that holds one shared Scrollpoint
 * integer starting at zero.
 */
namespace WinOfflineReader.Model
{
    class ReaderModel
    {
        public int Scrollpoint = 0;


        private static ReaderModel instance;

        public static ReaderModel Instance
        {

            get
            {
                if (instance == null)
                {
                    instance = new ReaderModel();
                }

                return instance;
            }
        }
    }
}
