/*
 * Records the school's time plan, food choice and auto-cook flag.
 */
namespace XiaWorld
{
    //门派作息与伙食设置
    public class ReplayCommandSchoolPlan : ReplayCommand
    {
        public g_emTimePlanning[] Plans;
        public int FoodIndex;
        public bool AutoCook;

        public ReplayCommandSchoolPlan(g_emTimePlanning[] plans, int foodindex, bool autocook)
        {
            // Clone copies the enum array, so later edits to the live plan do not change the
            // record. A null plans throws here.
            Plans = (g_emTimePlanning[])plans.Clone();
            FoodIndex = foodindex;
            AutoCook = autocook;
        }
    }
}
