<?xml version="1.0" encoding="utf-8"?>
<DeviceDescription>
  <Name>PRM-24.5</Name>
  <Dev>prm-24.5</Dev>
  <CodePage>1251</CodePage>
  <LoaderDeviceVersion>12869</LoaderDeviceVersion>
  <ContainersVer2System />
  <AnalogueInputCount>4</AnalogueInputCount>
  <OutputCount>4</OutputCount>
  <InputDescriptions>
    <InOutDescription><Title>AI1</Title><PinType>Float32</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>AI2</Title><PinType>Float32</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>AI3</Title><PinType>Float32</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>AI4</Title><PinType>Float32</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
  </InputDescriptions>
  <OutputDescriptions>
    <InOutDescription><Title>Q1</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>Q2</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>Q3</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>Q4</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
  </OutputDescriptions>
  <TypeCalibration>PRM</TypeCalibration>
</DeviceDescription>
