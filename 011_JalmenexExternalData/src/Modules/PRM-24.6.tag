<?xml version="1.0" encoding="utf-8"?>
<DeviceDescription>
  <Name>PRM-24.6</Name>
  <Dev>prm-24.6</Dev>
  <CodePage>1251</CodePage>
  <LoaderDeviceVersion>12870</LoaderDeviceVersion>
  <ContainersVer2System />
  <AnalogueInputCount>4</AnalogueInputCount>
  <AnalogueOutputCount>2</AnalogueOutputCount>
  <InputDescriptions>
    <InOutDescription><Title>AI1</Title><PinType>Float32</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>AI2</Title><PinType>Float32</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>AI3</Title><PinType>Float32</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>AI4</Title><PinType>Float32</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
  </InputDescriptions>
  <OutputDescriptions>
    <InOutDescription><Title>AO1</Title><PinType>Float32</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>AO2</Title><PinType>Float32</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
  </OutputDescriptions>
  <TypeCalibration>PRM</TypeCalibration>
</DeviceDescription>
