/// <summary>
/// Holds nine double helmet stats that a caller sums or removes field by field with Add and Sub,
/// then reshapes with ApplyTuning. Because it is a struct, these methods change only the copy they
/// are called on. ApplyTuning multiplies most stats by 1 + percent/100, but shrinks armorTech by
/// 100/(100 + percent) and adds frequency and frequencyTech as flat amounts. If maxParamPercent is
/// above zero, a second pass applies that one percent the same way, and also shrinks frequencyTech.
/// For example, armor 50 with tuning armor 20 becomes 60, and maxParamPercent 10 then makes it 66.
/// Frequency gets its flat bonus first and is then scaled.
/// </summary>
public struct HelmetAttributes
{
    public double armor;
    public double armorTech;
    public double seekpower;
    public double seekpowerTech;
    public double camouflage;
    public double camouflageTech;
	public double battery;
	public double frequency;
    public double frequencyTech;

    public void Add(HelmetAttributes a)
    {
        this.armor += a.armor;
        this.armorTech += a.armorTech;
        this.seekpower += a.seekpower;
        this.seekpowerTech += a.seekpowerTech;
        this.camouflage += a.camouflage;
        this.camouflageTech += a.camouflageTech;
		this.battery += a.battery;
		this.frequency += a.frequency;
        this.frequencyTech += a.frequencyTech;
    }

    public void Sub(HelmetAttributes a)
    {
        this.armor -= a.armor;
        this.armorTech -= a.armorTech;
        this.seekpower -= a.seekpower;
        this.seekpowerTech -= a.seekpowerTech;
        this.camouflage -= a.camouflage;
        this.camouflageTech -= a.camouflageTech;
		this.battery -= a.battery;
		this.frequency -= a.frequency;
        this.frequencyTech -= a.frequencyTech;
    }

    public void ApplyTuning(Tunings.Tuning camo) 
    {
        this.armor *= (1 + camo.armor / 100d);
        this.armorTech *= (100d / (100d + camo.armorTech));
        this.seekpower *= (1 + camo.seekpower / 100d);
        this.seekpowerTech *= (1 + camo.seekpowerTech / 100d);
        this.camouflage *= (1 + camo.camouflage / 100d);
        
        this.camouflageTech *= (1 + camo.camouflageTech / 100d);
        this.battery *= (1 + camo.battery / 100d);
        this.frequency += camo.frequency;
        this.frequencyTech += camo.frequencyTech;

        if (camo.maxParamPercent > 0) 
        {
            this.armor *= 1 + (camo.maxParamPercent / 100d);
            this.armorTech *= (100d / (100d + camo.maxParamPercent));
            this.seekpower *= 1 + (camo.maxParamPercent / 100d);
            this.seekpowerTech *= 1 + (camo.maxParamPercent / 100d);
            this.camouflage *= 1 + (camo.maxParamPercent / 100d);
            this.camouflageTech *= 1 + (camo.maxParamPercent / 100d);
            this.battery *= 1 + (camo.maxParamPercent / 100d);
            this.frequency *= 1 + (camo.maxParamPercent / 100d);
            this.frequencyTech *= (100d / (100d + camo.maxParamPercent));
        }
    }
}
