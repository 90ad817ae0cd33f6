/// <summary>
/// Holds 23 double weapon stats. Add and Sub change every field, and as a struct only the called
/// copy changes. ApplyTuning leaves armor and FOVSpeed alone. Each other tuned stat checks its
/// Percent flag: if set, the stat grows by stat*value/100; otherwise the value is added. fireSpeed
/// and reloadSpeed go the other way: percent gives stat*100/(value+100), flat subtracts, so
/// reloadSpeed 2 at 25% becomes 1.6. A positive maxParamPercent then scales chosen stats, some up
/// by 1+m/100 and some down by 100/(100+m). It skips zoom, zoomFovMin, zoomFovMax, bulletSpeed and
/// zoomInSpeed.
/// </summary>
public struct WeaponAttributes
{
    public double damage;
    public double speed;
    public double zoom;
    public double stability;
    public double amount;
    public double zoomFovMin;
    public double zoomFovMax;
    public double zoomNoiseRadiusX;
    public double zoomNoiseRadiusY;
    public double zoomNoiseSpeed;
    public double zoomNoiseRotateSpeed;
    public double shootStun;
    public double shootStunOutSpeed;
    public double shootStunInSpeed;
    public double shootPower;
    public double shootPowerOutSpeed;
    public double shootPowerInSpeed;
    public double bulletSpeed;
    public double fireSpeed;
    public double reloadSpeed;
    public double zoomInSpeed;
    public double armor;
    public double FOVSpeed;

    public void Add(WeaponAttributes a)
    {
        this.damage += a.damage;
        this.speed += a.speed;
        this.zoom += a.zoom;
        this.stability += a.stability;
        this.amount += a.amount;

        this.zoomFovMin += a.zoomFovMin;
        this.zoomFovMax += a.zoomFovMax;
        this.zoomNoiseRadiusX += a.zoomNoiseRadiusX;
        this.zoomNoiseRadiusY += a.zoomNoiseRadiusY;
        this.zoomNoiseSpeed += a.zoomNoiseSpeed;
        this.zoomNoiseRotateSpeed += a.zoomNoiseRotateSpeed;

        this.shootStun += a.shootStun;
        this.shootStunOutSpeed += a.shootStunOutSpeed;
        this.shootStunInSpeed += a.shootStunInSpeed;
        
        this.shootPower += a.shootPower;
        this.shootPowerOutSpeed += a.shootPowerOutSpeed;
        this.shootPowerInSpeed += a.shootPowerInSpeed;

        this.bulletSpeed += a.bulletSpeed;
        this.fireSpeed += a.fireSpeed;
        this.reloadSpeed += a.reloadSpeed;
        this.zoomInSpeed += a.zoomInSpeed;

        this.armor += a.armor;
        this.FOVSpeed += a.FOVSpeed;
    }

    public void Sub(WeaponAttributes a)
    {
        this.damage -= a.damage;
        this.speed -= a.speed;
        this.zoom -= a.zoom;
        this.stability -= a.stability;
        this.amount -= a.amount;
        
        this.zoomFovMin -= a.zoomFovMin;
        this.zoomFovMax -= a.zoomFovMax;
        this.zoomNoiseRadiusX -= a.zoomNoiseRadiusX;
        this.zoomNoiseRadiusY -= a.zoomNoiseRadiusY;
        this.zoomNoiseSpeed -= a.zoomNoiseSpeed;
        this.zoomNoiseRotateSpeed -= a.zoomNoiseRotateSpeed;
        
        this.shootStun -= a.shootStun;
        this.shootStunOutSpeed -= a.shootStunOutSpeed;
        this.shootStunInSpeed -= a.shootStunInSpeed;
        
        this.shootPower -= a.shootPower;
        this.shootPowerOutSpeed -= a.shootPowerOutSpeed;
        this.shootPowerInSpeed -= a.shootPowerInSpeed;
        
        this.bulletSpeed -= a.bulletSpeed;
        this.fireSpeed -= a.fireSpeed;
        this.reloadSpeed -= a.reloadSpeed;
        this.zoomInSpeed -= a.zoomInSpeed;
        
        this.armor -= a.armor;
        this.FOVSpeed -= a.FOVSpeed;
    }

    public void ApplyTuning(Tunings.Tuning camo) 
    {
        this.damage += camo.damagePercent ? this.damage * camo.damage / 100d : camo.damage;
        this.speed += camo.speedPercent ? this.speed * camo.speed / 100d : camo.speed;
        this.stability += camo.stabilityPercent ? this.stability * camo.stability / 100d : camo.stability;
        this.zoom += camo.zoomPercent ? this.zoom * camo.zoom / 100d : camo.zoom;
        this.amount += camo.amountPercent ? this.amount * camo.amount / 100d : camo.amount;
        this.zoomFovMin += camo.zoomFovMinPercent ? this.zoomFovMin * camo.zoomFovMin / 100d : camo.zoomFovMin;
        this.zoomFovMax += camo.zoomFovMaxPercent ? this.zoomFovMax * camo.zoomFovMax / 100d : camo.zoomFovMax;
        this.zoomNoiseRadiusX += camo.zoomNoiseRadiusXPercent ? this.zoomNoiseRadiusX * camo.zoomNoiseRadiusX / 100d : camo.zoomNoiseRadiusX;
        this.zoomNoiseRadiusY += camo.zoomNoiseRadiusYPercent ? this.zoomNoiseRadiusY * camo.zoomNoiseRadiusY / 100d : camo.zoomNoiseRadiusY;
        this.zoomNoiseSpeed += camo.zoomNoiseSpeedPercent ? this.zoomNoiseSpeed * camo.zoomNoiseSpeed / 100d : camo.zoomNoiseSpeed;
        this.zoomNoiseRotateSpeed += camo.zoomNoiseRotateSpeedPercent ? this.zoomNoiseRotateSpeed * camo.zoomNoiseRotateSpeed / 100d : camo.zoomNoiseRotateSpeed;
        this.shootStun += camo.shootStunPercent ? this.shootStun * camo.shootStun / 100d : camo.shootStun;
        this.shootStunOutSpeed += camo.shootStunOutSpeedPercent ? this.shootStunOutSpeed * camo.shootStunOutSpeed / 100d : camo.shootStunOutSpeed;
        this.shootStunInSpeed += camo.shootStunInSpeedPercent ? this.shootStunInSpeed * camo.shootStunInSpeed / 100d : camo.shootStunInSpeed;
        this.shootPower += camo.shootPowerPercent ? this.shootPower * camo.shootPower / 100d : camo.shootPower;
        this.shootPowerOutSpeed += camo.shootPowerOutSpeedPercent ? this.shootPowerOutSpeed * camo.shootPowerOutSpeed / 100d : camo.shootPowerOutSpeed;
        this.shootPowerInSpeed += camo.shootPowerInSpeedPercent ? this.shootPowerInSpeed * camo.shootPowerInSpeed / 100d : camo.shootPowerInSpeed;
        this.bulletSpeed += camo.bulletSpeedPercent ? this.bulletSpeed * camo.bulletSpeed / 100d : camo.bulletSpeed;
        this.fireSpeed = camo.fireSpeedPercent ? this.fireSpeed * 100d / (camo.fireSpeed + 100d) : this.fireSpeed - camo.fireSpeed;
        this.reloadSpeed = camo.reloadSpeedPercent ? this.reloadSpeed * 100d / (camo.reloadSpeed + 100d) : this.reloadSpeed - camo.reloadSpeed;
        this.zoomInSpeed += camo.zoomInSpeedPercent ? this.zoomInSpeed * camo.zoomInSpeed / 100d : camo.zoomInSpeed;
     	
		if (camo.maxParamPercent > 0) 
		{
            this.damage *= 1 + (camo.maxParamPercent / 100d);
            this.speed *= 1 + (camo.maxParamPercent / 100d);
            this.stability *= 1 + (camo.maxParamPercent / 100d);
            this.amount *= 1 + (camo.maxParamPercent / 100d);
        
            this.zoomNoiseRadiusX *= (100d / (100d + camo.maxParamPercent));
            this.zoomNoiseRadiusY *= (100d / (100d + camo.maxParamPercent));
            this.zoomNoiseSpeed *= 1 + (camo.maxParamPercent / 100d);
            this.zoomNoiseRotateSpeed *= 1 + (camo.maxParamPercent / 100d);
            
            this.shootStun *= (100d / (100d + camo.maxParamPercent));
            this.shootStunOutSpeed *= (100d / (100d + camo.maxParamPercent));
            this.shootStunInSpeed *= 1 + (camo.maxParamPercent / 100d);
            
            this.shootPower *= (100d / (100d + camo.maxParamPercent));
            this.shootPowerOutSpeed *= 1 + (camo.maxParamPercent / 100d);
            this.shootPowerInSpeed *= (100d / (100d + camo.maxParamPercent));
            
            this.fireSpeed *= (100d / (100d + camo.maxParamPercent));
            this.reloadSpeed *= (100d / (100d + camo.maxParamPercent));
        }
    }
}
