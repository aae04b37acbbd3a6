/*
 * Reads the device size from the player's saved data, so Player.Instance must be set before either
 * property is read.
 */
namespace DropnUp {

    public static class DeviceResolution {

        #region Properties

        public static int Width {
            get {
                return Player.Instance.data.deviceResolution.width;
            }
        }

        public static int Height {
            get {
                return Player.Instance.data.deviceResolution.height;
            }
        }

        #endregion

    }

}
