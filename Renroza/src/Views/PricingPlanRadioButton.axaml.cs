/*
 * A RadioButton subclass with no added members or behavior.
 */
using Avalonia.Controls;
using Avalonia.Media;

namespace Renroza.Views;

public class PricingPlanRadioButton : RadioButton
{
    public PricingPlanRadioButton()
    { 
           
    }
}
