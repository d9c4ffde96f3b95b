/*
 * Declares the WPF application class for WpfApp1, with no members of its own.
 */
using System.Windows;

namespace WpfApp1
{
    public class App : Application
    {
    }
}
