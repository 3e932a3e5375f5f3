<?xml version="1.0" encoding="utf-8"?>
<DeviceDescription>
  <Name>PRM-24.3</Name>
  <Dev>prm-24.3</Dev>
  <CodePage>1251</CodePage>
  <LoaderDeviceVersion>12867</LoaderDeviceVersion>
  <ContainersVer2System />
  <InputCount>16</InputCount>
  <InputDescriptions>
    <InOutDescription><Title>I1</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>I2</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>I3</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>I4</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>I5</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>I6</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>I7</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>I8</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>I9</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>I10</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>I11</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>I12</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>I13</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>I14</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>I15</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>I16</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
  </InputDescriptions>
</DeviceDescription>
