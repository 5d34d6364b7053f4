/*
 * Defines the library's exception type and a static utility class. The class holds one shared
 * Random instance that every RandomValue and RandomBool overload draws from, so reseeding through
 * SetSeed or SetRandomSeed makes all later draws in the process repeatable. The same class also
 * shows a modal banner window and exposes build strings.
 */
using System;

namespace Galapagos
{
    public class GP_Exception : Exception
    {
        public GP_Exception () {}
        public GP_Exception(string message) : base(message) {}
        public GP_Exception (string message, Exception inner_exception) : base(message, inner_exception) {}
    }

    public sealed class GP_Galapagos
    {
        /// <summary>
        /// The private constructor means the class cannot be instantiated and is used only through
        /// its static members.
        /// </summary>
        private GP_Galapagos() { }

        #region properties
        public static string Build { get { return "0.2.0448"; } }
        public static string BuildDate { get { return "August 21st, 2011"; } }
        #endregion

        #region static methods
        public static void DisplayBanner()
        {
            DisplayBanner(null);
        }

        /// <summary>
        /// Shows the banner modally, owned by parent when one is given, and disposes the form once
        /// the dialog closes.
        /// </summary>
        public static void DisplayBanner(System.Windows.Forms.IWin32Window parent)
        {
            GUI.GP_Banner banner = new GUI.GP_Banner();

            if (parent == null)
            {
                banner.ShowDialog();
            }
            else
            {
                banner.ShowDialog(parent); 
            } 
            banner.Dispose();
        } 

        /// <summary>
        /// Manually set a global Galapagos random seed.
        /// </summary>
        public static void SetSeed(int seed)
        {
            m_random = new Random(seed);
        } 

        #region internal stuff

        internal static System.Random Random { get { return m_random; } }
        internal static void SetRandomSeed(int seed) { m_random = new System.Random(seed); } 

        /// <summary>
        /// Returns a random value between 0 and 1.
        /// </summary>
        internal static double RandomValue()
        { return m_random.NextDouble(); } 

        /// <summary>
        /// Returns a random value between 0 and 1.
        /// Takes the average of [count] pseudorandom values.
        /// </summary>
        internal static double RandomValue(int count)
        {
            // Averaging count uniform draws keeps the mean at 0.5 but narrows the spread: count 1
            // is a plain NextDouble, and larger counts cluster around the middle. Counts below one
            // are rejected before the division.
            if (count < 1) throw new System.DivideByZeroException("count must be a positive integer");
            double result = 0.0;
            for (int i = 0; i < count; i++)
            {
                result += m_random.NextDouble();
            }
            return result / count;
        } 

        internal static double RandomValue(double min, double max)
        {
            // Scales one uniform draw into [min, max); for example, min 2, max 6 and a draw of
            // 0.25 give 3.
            return min + (m_random.NextDouble() * (max - min));
        } 

        internal static double RandomValue(double min, double max, int count)
        {
            if (count < 1) throw new System.DivideByZeroException("count must be a positive integer");
            double result = 0.0;
            for (int i = 0; i < count; i++)
            {
                result += min + (m_random.NextDouble() * (max - min));
            }
            return result / count;
        }

        internal static int RandomValue(int min, int max)
        {
            // The upper bound is exclusive, as in Random.Next, so RandomValue(0, 3) yields 0, 1 or
            // 2.
            return m_random.Next(min, max);
        } 

        internal static int RandomValue(int min, int max, int count)
        {
            if (count < 1) throw new System.DivideByZeroException("count must be a positive integer");
            int result = 0;
            for (int i = 0; i < count; i++)
            {
                result += m_random.Next(min, max);
            }
            // Integer division truncates the average: draws of 3 and 4 sum to 7 and return 3.
            return result / count;
        }

        internal static bool RandomBool()
        {
            return (m_random.NextDouble() < 0.5);
        }
        #endregion

        /// <summary>
        /// The generator shared by the whole class starts default-seeded until SetSeed or
        /// SetRandomSeed replaces it.
        /// </summary>
        private static Random m_random = new Random();
        #endregion
    } 
}
